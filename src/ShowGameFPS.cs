/*
 * Shows the frame rate and frame time as a label at the top middle of the screen, recomputed about
 * once per second of real time.
 */
using UnityEngine;

public class ShowGameFPS : MonoBehaviour
{
	float lastInterval;
	int frames = 0;
	float fps = 0.0f;
	float ms = 0.0f;
	float updateInterval = 1f;
	
	// Use this for initialization
	void Start ()
	{
		lastInterval = Time.realtimeSinceStartup;
		frames = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		++frames;
		float timeNow = Time.realtimeSinceStartup;
		if (timeNow > lastInterval + updateInterval)
		{
			fps = frames / (timeNow - lastInterval);
			// Example: 60 frames over 1.0 s gives 60 FPS and 16.7 ms. Max keeps the division away
			// from zero.
			ms = 1000.0f / Mathf.Max(fps, 0.00001f);
			frames = 0;
			lastInterval = timeNow;
		}
	}
	
	void OnGUI ()
	{
		GUI.Label(new Rect(Screen.width * 0.5f, 0f, 200, 20), ms.ToString("f1") + "ms " + fps.ToString("f2") + "FPS");
	}			
}
