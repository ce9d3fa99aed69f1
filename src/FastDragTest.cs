using UnityEngine;

/// <summary>
/// Logs drag, press and click messages sent to this object, to check input arrives.
/// </summary>
public class FastDragTest : MonoBehaviour {

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	void OnDrag(Vector2 delta)
	{
		Debug.Log("ON DRAG - " + delta);
	}
	
	void OnPress(bool isDown)
	{
		Debug.Log("ON PRESS - " + isDown);
	}
	
	void OnClick()
	{
		Debug.Log("ON CLICK");
	}
	
	void OnDragStart()
	{
		Debug.Log("ON DRAG -START-");
	}
	
	void OnDragEnd()
	{
		Debug.Log("ON DRAG -END-");
	}
}
