using UnityEngine;

public class ManagerFrameAndTime : MonoBehaviour {

	private const int TARGET_FPS = 60;

	// Use this for initialization
	void Start () {
		DontDestroyOnLoad(gameObject);
		
		Application.targetFrameRate = TARGET_FPS;
		Time.fixedDeltaTime = 0.016666668f;
		
		// targetFrameRate only takes effect while vSyncCount is zero, so Update keeps re-forcing
		// it.
		QualitySettings.vSyncCount = 0;
	}
	
	// Update is called once per frame
	void Update () {
		if(QualitySettings.vSyncCount != 0)
			QualitySettings.vSyncCount = 0;
	}
}
