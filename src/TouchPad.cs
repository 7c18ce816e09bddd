/*
 * Declares a touch handler that receives the event kind and its screen, GUI and world positions.
 */
using UnityEngine;

public delegate void TouchPadDelegate(ROTD_TouchPad.TOUCH_EVENT touchEvent,Vector2 screenPosition,Vector3 guiPosition,Vector3 worldPosition); 
