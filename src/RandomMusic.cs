/*
 * On Awake, picks one name from clipNames at random and loads it from Audio/Fighting/ as this
 * object's audio clip.
 */
using UnityEngine;

public class RandomMusic : MonoBehaviour {
	public string[] clipNames;
	// Use this for initialization
	void Awake () 
	{
		int i = Random.Range(0,clipNames.Length);
		AudioClip clip = Resources.Load("Audio/Fighting/"+clipNames[i].ToString(),typeof(AudioClip)) as AudioClip;        
		this.audio.clip = clip;
	}

}
