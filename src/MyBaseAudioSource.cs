/*
 * Wraps one AudioSource for one clip path. Init must run first, since it adds the AudioSource that
 * PlayClip and IsActive use; pools treat IsActive, meaning still playing, as busy.
 */
using UnityEngine;

public class MyBaseAudioSource : MonoBehaviour
{
	public AudioSource audioSource;
	AudioClip clip;
	public bool IsActive
	{
		get
		{
			return audioSource.isPlaying ;
		}
	}
	public void Init( string _clipPath , AudioClip _clip )
	{
		clip = _clip ;
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.loop = false ;
		audioSource.clip = clip;
		audioSource.rolloffMode = AudioRolloffMode.Custom;
		audioSource.minDistance = 0f;
		audioSource.maxDistance = 1500f;
	}

	string GetClipName( string _clipPath )
	{
		int lastIndex = _clipPath.LastIndexOf('/');
		return _clipPath.Substring(lastIndex+1);
	}

	public void PlayClip( float _volume , Vector3 _pos)
	{
		this.transform.position = _pos ;
		audioSource.volume = _volume;
		audioSource.playOnAwake = false ;
		// Play restarts the clip from the beginning if it is already playing, which is how pooled
		// sources get interrupted.
		audioSource.Play();
	}
}
