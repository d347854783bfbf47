/*
 * Shared static helpers; FrameTimestep is a fixed 1/60 s step used for movement and timers in
 * place of measured frame time.
 */
using UnityEngine;

public class MechFairy
{
	//Holds various useful static functions
	
	public static float FrameTimestep = 1/60f;
	
	public static float Vector2ToDegrees(Vector2 vector)
	{
		float result = Mathf.Atan2(vector.y,vector.x) * (180 / Mathf.PI);
		return result;
	}
	
	public static Vector2 GetMousePosition()
	{
		return Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}
}
