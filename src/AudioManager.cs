/*
 * Plays positioned sound effects through per-clip pools of MyBaseAudioSource objects, which live
 * as children of one AudioManager object reached through the lazily created Inst singleton. Clips
 * are loaded from Resources once and cached by path. PlayClip and PlayeGUIClip both go through
 * GetInterruptibleAudioSource. It hands back an idle source for the path, creates a new one while
 * the pool holds fewer than six, or else restarts a playing one in round-robin order.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class AudioManager : MonoBehaviour
{
	/// <summary>
	/// Upper bound on sources per clip path in the interruptible pool; once it is reached, each new
	/// play interrupts an existing source.
	/// </summary>
	const int SameFightingClipMaxCnt = 6;
	/// <summary>
	/// Path-to-clip cache; a path whose load returned null is cached as null too, so it is not
	/// loaded again.
	/// </summary>
	Hashtable audioClip_ht;
	Dictionary<string , List<MyBaseAudioSource>>  audioSourcePool;
	Dictionary<string , List<MyBaseAudioSource>>  interruptibleAudioSourcePool;
	//可打断的素材池，池满时按顺序复用已在播放的素材
	Dictionary<string, int> lastPlayIndexDic;
	//同Interruptible，记录上一次播放的index
	Dictionary<string , MyBaseAudioSource>  guiAudioSourcePool;
	//ui播放池,不做打断处理

	static AudioManager _instance = null;
	/// <summary>
	/// Uses the scene's AudioManager if one exists, else creates a GameObject carrying one; the
	/// !_instance test also treats a destroyed instance as missing.
	/// </summary>
	public static AudioManager Inst
	{
		get
		{
			if(!_instance )
			{
				_instance = FindObjectOfType( typeof(AudioManager) ) as AudioManager ;
				if(_instance == null)
				{
					GameObject go = new GameObject() ;
					go.name = "AudioManager";
					_instance = go.AddComponent<AudioManager>();
				}
			}
			return _instance ;
		}
	}

	/// <summary>
	/// Runs during AddComponent in Inst, so the pools exist before Inst returns a freshly created
	/// manager.
	/// </summary>
	void Awake()
	{
		audioClip_ht = new Hashtable();
		audioSourcePool = new Dictionary<string , List<MyBaseAudioSource>>();
		interruptibleAudioSourcePool = new Dictionary<string , List<MyBaseAudioSource>>();
		lastPlayIndexDic = new Dictionary<string , int>();
		guiAudioSourcePool = new Dictionary<string , MyBaseAudioSource>();
	}

	void OnDestroy()
	{
		audioClip_ht.Clear();
		audioClip_ht = null ;

		foreach(List<MyBaseAudioSource> mybaseList in audioSourcePool.Values)
		{
			mybaseList.Clear();
		}
		audioSourcePool.Clear();
		audioSourcePool= null ;

		foreach(List<MyBaseAudioSource> itrAudioSources in interruptibleAudioSourcePool.Values)
		{
			itrAudioSources.Clear();
		}
		interruptibleAudioSourcePool.Clear();
		interruptibleAudioSourcePool = null ;

		lastPlayIndexDic.Clear();
		lastPlayIndexDic = null;

		guiAudioSourcePool.Clear();
		guiAudioSourcePool = null ;
	}

	public void BindCamera(Transform _camTrans)
	{
		gameObject.transform.parent = _camTrans ;
	}

	AudioClip GetAudioClip(string _clipPath)
	{
		AudioClip retAudioClip = null;
		if(audioClip_ht.Contains(_clipPath))
		{
			 retAudioClip = (AudioClip)audioClip_ht[_clipPath];
		}
		else
		{
			retAudioClip = Resources.Load(_clipPath) as AudioClip ;
			audioClip_ht[_clipPath] = retAudioClip ;
		}
		return retAudioClip ;
	}

	/// <summary>
	/// Plays the clip at full volume at the main camera's position, sharing the interruptible pool
	/// with PlayClip.
	/// </summary>
	public void PlayeGUIClip(string _clipPath)
	{
		MyBaseAudioSource source = GetInterruptibleAudioSource(_clipPath);
		if(source != null)
		{
			Vector3 pos = Camera.main.transform.position;
			source.PlayClip(1f,pos);
		}
	}

	/// <summary>
	/// Keeps one source per path, created on first request and parented under this object.
	/// </summary>
	MyBaseAudioSource GetGUIAudioSource(string _clipPath)
	{
		if(_clipPath == null)
		{
			return null;
		}

		MyBaseAudioSource source = null;
		if(!guiAudioSourcePool.TryGetValue(_clipPath, out source))
		{
			GameObject go = new GameObject();
			go.name = _clipPath ;
			go.transform.parent = gameObject.transform ;
			MyBaseAudioSource mObj = go.AddComponent<MyBaseAudioSource>();

			AudioClip guiClip = GetAudioClip(_clipPath);
			mObj.Init(_clipPath, guiClip);
			source = mObj;

			guiAudioSourcePool[_clipPath] = source;
		}
		return source;
	}
	//外面的用它
	public bool PlayClipInterruptible(string _clipPath, Vector3 pos, float _volume)
	{
		MyBaseAudioSource source = GetInterruptibleAudioSource(_clipPath);
		if(source!= null)
		{
			source.PlayClip(_volume, pos);
			return true;
		}

		return false;
	}

	MyBaseAudioSource GetInterruptibleAudioSource(string _clipPath)
	{
		if(_clipPath == null)
		{
			return null;
		}
		List<MyBaseAudioSource> list = null;

		// The first request for a path starts an empty list, so the code below creates that path's
		// first source.
		if(!interruptibleAudioSourcePool.TryGetValue( _clipPath , out list ) )
		{
			list = new List<MyBaseAudioSource>() ;
			interruptibleAudioSourcePool[_clipPath] = list ;
		}
		
		MyBaseAudioSource targetSource = null ;

		//修改为可打断的池子从头至尾依次遍历
		for(int i=0 ; i< list.Count ; i++)
		{
			if(!list[i].IsActive)
			{
				targetSource = list[i] ;
				break;
			}
		}

		//没有空闲的source时，通过备选项获取可用的source
		if(targetSource == null)
		{
			//如果池子没满，要新加一个source
			if( list.Count < SameFightingClipMaxCnt )
			{
				GameObject go = new GameObject();
				go.name = _clipPath+"_breakable" ;
				go.transform.parent = gameObject.transform ;
				MyBaseAudioSource mObj = go.AddComponent<MyBaseAudioSource>();
				
				AudioClip fightingClip = GetAudioClip(_clipPath);
				mObj.Init(_clipPath, fightingClip);
				list.Add(mObj);
				targetSource = mObj;
			}
			else
			{
				// Round-robin over a full pool: the stored index is advanced and wrapped. The
				// first time the pool is full, the missing entry reads as 0, so index 1 is taken.
				// With six sources and a stored 5, the index becomes 6, wraps to 0, and source 0
				// is restarted.
				int tmpLastIndex = 0;
				lastPlayIndexDic.TryGetValue( _clipPath , out tmpLastIndex );
				tmpLastIndex ++ ;
				
				if(tmpLastIndex >= list.Count)
				{
					tmpLastIndex = 0;
				}
				
				lastPlayIndexDic[_clipPath] = tmpLastIndex ;
				targetSource = list[tmpLastIndex] ; 
			}
		}
		return targetSource;
	}
	//外面的用这个方法
	public bool PlayClip(string _clipPath , Vector3 _pos , float _volume)
	{
		return PlayClipInterruptible( _clipPath , _pos , _volume ) ;
	}
}
