/*
 * Listens for swipe gestures from ExtFingerGestures between Start and OnDestroy and rebroadcasts
 * each one as a "TwoFingerSwipe" message with one of three directions; SwipeOrderHandler
 * subscribes to that message.
 */
using UnityEngine;

public class BattlefieldSwipeRecognizer : MonoBehaviour {
    private const float MIN_DISTANCE = 20f;
    private const float TIME_LIMIT = 3.0f; 
    private float deltaX;
    private float deltaY;
    private bool hasTwoFingers = false;
    private float startTime = 0;
    private bool allFingerValid = true;


    /// <summary>
    /// The only directions the "TwoFingerSwipe" message carries.
    /// </summary>
    public enum SwipeDirection {
        Left,
        Right,
        Down,
    }

    void Start() {
        // Subscribing in Start and unsubscribing in OnDestroy keeps the handler from being called
        // after the object is gone.
        ExtFingerGestures.OnSwipeEvt += OnTwoFingerSwipe;
    }

    void OnDestroy() {
        ExtFingerGestures.OnSwipeEvt -= OnTwoFingerSwipe;
    }


    void Update () {
    }


    void OnTwoFingerSwipe(SwipeGesture gesture)
    {
        // Diagonal swipes fold into Left or Right. Up, and any direction not listed, broadcast
        // nothing.
        if (gesture.Direction == FingerGestures.SwipeDirection.Down) {
            Messenger<SwipeDirection>.Broadcast("TwoFingerSwipe", SwipeDirection.Down);
        } else if (gesture.Direction == FingerGestures.SwipeDirection.Left ||
                    gesture.Direction == FingerGestures.SwipeDirection.UpperLeftDiagonal ||
                    gesture.Direction == FingerGestures.SwipeDirection.LowerLeftDiagonal ) {
            Messenger<SwipeDirection>.Broadcast("TwoFingerSwipe", SwipeDirection.Left);
        } else if (gesture.Direction == FingerGestures.SwipeDirection.Right||
                    gesture.Direction == FingerGestures.SwipeDirection.UpperRightDiagonal||
                    gesture.Direction == FingerGestures.SwipeDirection.LowerRightDiagonal) {
            Messenger<SwipeDirection>.Broadcast("TwoFingerSwipe", SwipeDirection.Right);
        }
    }
    
}
