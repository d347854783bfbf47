// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
// The device is the host: it presses and releases keys and mouse buttons between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None,
		Space,
		Alpha1,
		Alpha2,
		Alpha3,
		Alpha4,
		Alpha5,
		Alpha6,
		A,
		C,
		D,
		Q,
		R,
		S,
		W,
		X,
		Z,
		UpArrow,
		DownArrow,
		RightArrow,
		LeftArrow,
		F1
	}
	
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static readonly HashSet<int> buttonsDown = new HashSet<int>();
		static readonly HashSet<int> buttonsUp = new HashSet<int>();
		
		/// <summary>
		/// In screen pixels from the lower-left corner.
		/// </summary>
		public static Vector3 mousePosition { get; set; }
		
		public static bool GetKeyDown(KeyCode key)
		{
			return down.Contains(key);
		}
		
		public static bool GetKeyUp(KeyCode key)
		{
			return up.Contains(key);
		}
		
		public static bool GetKey(string name)
		{
			KeyCode key;
			return System.Enum.TryParse(name, true, out key) && held.Contains(key);
		}
		
		public static bool GetMouseButtonDown(int button)
		{
			return buttonsDown.Contains(button);
		}
		
		public static bool GetMouseButtonUp(int button)
		{
			return buttonsUp.Contains(button);
		}
		
		/// <summary>
		/// "Horizontal": +1 with Right or D held, -1 with Left or A. "Vertical": Up or W, Down or S.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			if (axisName == "Horizontal")
				return Axis(KeyCode.RightArrow, KeyCode.D) - Axis(KeyCode.LeftArrow, KeyCode.A);
			if (axisName == "Vertical")
				return Axis(KeyCode.UpArrow, KeyCode.W) - Axis(KeyCode.DownArrow, KeyCode.S);
			throw new System.ArgumentException("Input Axis " + axisName + " is not set up.");
		}
		
		static float Axis(KeyCode key, KeyCode other)
		{
			return held.Contains(key) || held.Contains(other) ? 1f : 0f;
		}
		
		public static void Press(KeyCode key)
		{
			held.Add(key);
			down.Add(key);
		}
		
		public static void Release(KeyCode key)
		{
			if (held.Remove(key))
				up.Add(key);
		}
		
		public static void PressMouse(int button)
		{
			buttonsDown.Add(button);
		}
		
		public static void ReleaseMouse(int button)
		{
			buttonsUp.Add(button);
		}
		
		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			buttonsDown.Clear();
			buttonsUp.Clear();
		}
		
		internal static void Clear()
		{
			EndFrame();
			held.Clear();
		}
	}
}
