/*
 * Maps a unit code and SoundType to a clip under Audio/Fighting/ and a volume, read once from the
 * AudioConfig JSON by the static constructor, and plays it through AudioManager.Inst when sound is
 * on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnitsAudioHelper
{
	const string fightClipPath = "Audio/Fighting/";
	static Dictionary<string , string> audioNameDic ;
	static Dictionary<string , float> audioVolumeDic;
	static UnitsAudioHelper()
	{
		audioNameDic = new Dictionary<string , string>() ;
		audioVolumeDic = new Dictionary<string , float>() ;
		LoadAudioConfigData();
	}

	static void LoadAudioConfigData()
	{
		audioNameDic.Clear();
		audioVolumeDic.Clear();
		string fightingAudioStr = Util.GetRecourceText("AudioConfig");
		
		Hashtable hashtableAudioData = (Hashtable)fightingAudioStr.hashtableFromJson();
		foreach(DictionaryEntry item in hashtableAudioData)
		{
			string unitCode = item.Key.ToString() ;
			string nameVolumeStr = item.Value.ToString() ;
			
			// Each value is "name,volume"; the name and the invariant-culture volume are stored
			// under the same key.
			string[] nameVolumes = nameVolumeStr.Split(new char[]{','});
			
			audioNameDic[unitCode] = nameVolumes[0] ;
			audioVolumeDic[unitCode] = float.Parse(nameVolumes[1], System.Globalization.CultureInfo.InvariantCulture) ;
		}
	}
	
	public static string GetAudioPath(string _id, SoundType _soundType)
	{
		return fightClipPath + GetAudioName(_id,_soundType);
	}
	
	public static string GetAudioName(string _id, SoundType _soundType)
	{
		// Keys join the id and the enum's name with an underscore; an unknown key returns null.
		string key = _id + "_" + _soundType ;
		string retName = null;
		
		audioNameDic.TryGetValue(key , out retName) ;
		
		return retName;
	}
	
	public static float GetAudioVolume(string _id, SoundType _soundType)
	{
		string key = _id + "_" + _soundType ;
		float retVolume = 0f;
		// Unknown keys play at volume 1.
		if(!audioVolumeDic.TryGetValue(key , out retVolume) )
			retVolume = 1 ;
		return retVolume;
	}
	
	public static bool PlayClip( string _unitCode , Vector3 _pos , SoundType _soundType )
	{
		if (!GlobalStateKeeper.Instance.IsSoundOn())
		{
			return false;
		}
		string audioName = GetAudioName(_unitCode, _soundType);
		// A missing entry or the name none means the unit has no clip for this sound, so nothing
		// is played and false is returned.
		if(audioName == null || audioName == "none")
			return false ;

		float volume = GetAudioVolume(_unitCode,_soundType);

		return AudioManager.Inst.PlayClip(fightClipPath+audioName , _pos , volume );
	}
}
