// Stands in for the FingerGestures input plug-in: gestures fed by the start are raised as one static event.
using System;
using UnityEngine;

public static class FingerGestures {
	public enum SwipeDirection { None, Right, Left, Up, Down, UpperLeftDiagonal, UpperRightDiagonal, LowerRightDiagonal, LowerLeftDiagonal }

	public interface IFingerList {
		int Count { get; }
	}

	internal class FingerList : IFingerList {
		public int Count { get; set; }
	}

	// Every recognised gesture; listeners tell the kinds apart by type (TapGesture, DragGesture, SwipeGesture).
	public static event Action<Gesture> OnGestureEvent;

	// Distance in pixels a fed swipe travels.
	public const float SwipeLength = 100f;

	public static void FeedTap(Vector2 screenPos) {
		Raise(new TapGesture { Position = screenPos, StartPosition = screenPos, Taps = 1, Fingers = Count(1) });
	}

	// Distance in pixels a fed drag's finger moves in one frame.
	const float DragStep = 20f;

	// A drag from one point to another as a moving finger gives it: Started at the first point, then an Updated move
	// of at most DragStep pixels and a frame of the engine, until the finger is at the second point; it rests there a
	// frame (the plug-in reports the stop as one more Updated, with no move) and Ended lifts it.
	public static void FeedDrag(Vector2 from, Vector2 to) {
		IFingerList one = Count(1);
		Raise(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = from, StartPosition = from, Fingers = one });
		int steps = Mathf.Max(1, Mathf.CeilToInt(Vector2.Distance(from, to) / DragStep));
		for (int i = 1; i <= steps + 1; i++) {
			Vector2 at = Vector2.Lerp(from, to, (float)i / steps), last = Vector2.Lerp(from, to, (float)(i - 1) / steps);
			Raise(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = at, StartPosition = from, DeltaMove = at - last, Fingers = one });
			EngineHost.Frame();
		}
		Raise(new DragGesture { Phase = ContinuousGesturePhase.Ended, Position = to, StartPosition = from, Fingers = one });
	}

	// A two-finger swipe starting at the point.
	public static void FeedSwipe(Vector2 from, SwipeDirection dir) {
		Vector2 move = Step(dir) * SwipeLength;
		Raise(new SwipeGesture { Direction = dir, StartPosition = from, Position = from + move, Move = move, Fingers = Count(2) });
	}

	static Vector2 Step(SwipeDirection dir) {
		switch (dir) {
			case SwipeDirection.Right: return new Vector2(1f, 0f);
			case SwipeDirection.Left: return new Vector2(-1f, 0f);
			case SwipeDirection.Up: return new Vector2(0f, 1f);
			case SwipeDirection.Down: return new Vector2(0f, -1f);
			case SwipeDirection.UpperLeftDiagonal: return new Vector2(-0.7071f, 0.7071f);
			case SwipeDirection.UpperRightDiagonal: return new Vector2(0.7071f, 0.7071f);
			case SwipeDirection.LowerRightDiagonal: return new Vector2(0.7071f, -0.7071f);
			case SwipeDirection.LowerLeftDiagonal: return new Vector2(-0.7071f, -0.7071f);
		}
		return Vector2.zero;
	}

	static IFingerList Count(int n) { return new FingerList { Count = n }; }

	static void Raise(Gesture g) {
		Action<Gesture> handler = OnGestureEvent;
		if (handler != null) handler(g);
	}
}

public enum ContinuousGesturePhase { None, Started, Updated, Ended }

public class Gesture {
	public Vector2 Position { get; set; }
	public Vector2 StartPosition { get; set; }
	public FingerGestures.IFingerList Fingers { get; set; }
}

public class DiscreteGesture : Gesture { }

public class ContinuousGesture : Gesture {
	public ContinuousGesturePhase Phase { get; set; }
}

public class TapGesture : DiscreteGesture {
	public int Taps { get; set; }
}

public class SwipeGesture : DiscreteGesture {
	public FingerGestures.SwipeDirection Direction { get; set; }
	public Vector2 Move { get; set; }
}

public class DragGesture : ContinuousGesture {
	public Vector2 DeltaMove { get; set; }
}
