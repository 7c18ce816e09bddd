/*
 * Shares the AudioSource of a scene object named ButtonSound as the click sound of every UIButton
 * and UIRadioBtn under this object; when that object is absent, nothing is assigned.
 */
using UnityEngine;

public class OutGameButtonSound : MonoBehaviour {
	
	AudioSource sound;
	// Use this for initialization
	void Awake () 
	{
		GameObject go = GameObject.Find("ButtonSound");
		if(go != null)
			sound = go.GetComponent<AudioSource>();
	}

	void Start()
	{
		if(sound != null)
		{
			UIButton[] buttons = transform.GetComponentsInChildren<UIButton>();
			UIRadioBtn[] radios = transform.GetComponentsInChildren<UIRadioBtn>();
			foreach( UIButton btn in buttons)
			{
				btn.soundOnClick = sound;
			}
			foreach( UIRadioBtn btn in radios)
			{
				btn.soundToPlay = sound;
			}
		}
	}
}
