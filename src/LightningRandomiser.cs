using UnityEngine;

// A lightning bolt of an FxInstance: while shown it flickers, taking a new random roll about its length (forward)
// every _timeBetweenChanges. It lasts _duration seconds: the FxInstance shuts it down after its longest part.
public class LightningRandomiser : MonoBehaviour
{
	public float _duration = 0.5f;
	public float _timeBetweenChanges = 0.05f;

	private float _timerChange = 0f;

	public float _pDuration { get { return _duration; } }

	public void StartEffect()
	{
		Randomise();
	}

	private void Update()
	{
		_timerChange += Time.deltaTime;
		if (_timerChange >= _timeBetweenChanges)
		{
			Randomise();
		}
	}

	private void Randomise()
	{
		_timerChange = 0f;
		transform.localEulerAngles = new Vector3(0f, 0f, Random.Range(0f, 360f));
	}
}
