using System;
using UnityEngine;

/// <summary>
/// One place to hear the finger gestures by kind. It listens to every gesture FingerGestures
/// recognises and passes drags, taps and swipes on through their own static events, so scene
/// scripts subscribe in OnEnable and unsubscribe in OnDisable without holding a recognizer.
/// </summary>
public static class ExtFingerGestures
{
    public static event Action<DragGesture> OnDragEvt;
    public static event Action<TapGesture> OnTapEvt;
    public static event Action<SwipeGesture> OnSwipeEvt;

    /// <summary>
    /// Runs before the first subscription, so the hub is listening as soon as anyone listens to it.
    /// </summary>
    static ExtFingerGestures()
    {
        FingerGestures.OnGestureEvent += OnGesture;
    }

    static void OnGesture(Gesture gesture)
    {
        if (gesture is DragGesture)
        {
            if (OnDragEvt != null)
            {
                OnDragEvt((DragGesture)gesture);
            }
        }
        else if (gesture is TapGesture)
        {
            if (OnTapEvt != null)
            {
                OnTapEvt((TapGesture)gesture);
            }
        }
        else if (gesture is SwipeGesture)
        {
            if (OnSwipeEvt != null)
            {
                OnSwipeEvt((SwipeGesture)gesture);
            }
        }
    }
}
