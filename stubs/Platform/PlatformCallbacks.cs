// Stand-in helper for the native side of the platform plug-ins: it hands their callbacks back on the next frame.
using System;
using System.Collections;
using UnityEngine;

public class PlatformCallbacks : MonoBehaviour {
	static PlatformCallbacks inst;

	// Runs the action on the next frame, from a coroutine on an object kept across scenes.
	public static void NextFrame(Action action) {
		if (inst == null) {
			GameObject go = new GameObject("PlatformCallbacks");
			DontDestroyOnLoad(go);
			inst = go.AddComponent<PlatformCallbacks>();
		}
		inst.StartCoroutine(Later(action));
	}

	static IEnumerator Later(Action action) {
		yield return null;
		action();
	}
}
