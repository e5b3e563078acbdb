// Stand-in for FingerGestures' gesture objects (global namespace): the host builds them with a
// position and state and sends them to the game as the recogniser's messages.
using UnityEngine;

public enum GestureRecognitionState { Started, InProgress, Ended }

public abstract class Gesture
{
	public Vector2 Position { get; set; }
	public GestureRecognitionState State { get; set; }
}

public class TapGesture : Gesture { }

public class LongPressGesture : Gesture { }

public class DragGesture : Gesture
{
	public Vector2 DeltaMove { get; set; }
}
