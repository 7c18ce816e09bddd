/*
 * Gesture handlers for drag, tap and pinch; only tap and pinch do anything, logging the event and
 * the pinch delta.
 */
using UnityEngine;

public class ZZZ_Fig : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	void OnEnable()
	{
	}
	
	void OnDisable()
	{
	}
	
	void OnDragBegin(Vector2 fingerPos, Vector2 startPos)
	{
	}
	
	void OnDragMove(Vector2 fingerPos, Vector2 delta)
	{
	}
	
	void OnDragEnd(Vector2 fingerPos)
	{
	}
	
	void OnTap(Vector2 fingerPos, int tapCount)
	{
		Debug.Log("OnTap");
	}

	void OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		Debug.Log("OnPinchMove:"+ delta);
	}
}
