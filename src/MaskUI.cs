/*
 * Relays taps on a shared mask to whatever panels subscribed to the static OnMaskTap event. It
 * also lets callers save and restore that subscriber list.
 */
using UnityEngine;
using System;

public class MaskUI : MonoBehaviour {

    public static event System.Action OnMaskTap;

    private void OnDestroy()
    {
        OnMaskTap = null;
    }

    void OnTapMask()
    {
        if (OnMaskTap != null)
        {
            OnMaskTap();
        }
    }

    public static void ClearAction()
    {
        OnMaskTap = null;
    }

    public static Delegate[] GetDelegates()
    {
        if (OnMaskTap != null)
        {
            Delegate[] delegates = OnMaskTap.GetInvocationList();
            return delegates;
        }
        return null;
    }

    public static void SetDelegates(Delegate[] delegates)
    {
        if (delegates != null)
        {
            for (int i = 0; i < delegates.Length; i++)
            {
                Delegate d = delegates[i];
                // Each saved delegate is rebuilt from its target and method and appended. Calling
                // this twice without ClearAction therefore subscribes the handlers twice.
                OnMaskTap += (System.Action)Delegate.CreateDelegate(typeof(System.Action), d.Target, d.Method);
            }
        }
    }
}
