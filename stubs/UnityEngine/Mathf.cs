// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
namespace UnityEngine
{
	public static class Mathf
	{
		public const float PI = (float)System.Math.PI;
		public const float Deg2Rad = PI / 180f;
		
		public static float Max(float a, float b)
		{
			return a > b ? a : b;
		}
		
		public static float Min(float a, float b)
		{
			return a < b ? a : b;
		}
		
		public static float Clamp(float value, float min, float max)
		{
			return value < min ? min : value > max ? max : value;
		}
		
		public static int Clamp(int value, int min, int max)
		{
			return value < min ? min : value > max ? max : value;
		}
		
		public static float Atan2(float y, float x)
		{
			return (float)System.Math.Atan2(y, x);
		}
	}
	
	public static class Random
	{
		static readonly System.Random source = new System.Random(1);
		
		/// <summary>
		/// From 0 to 1, both included.
		/// </summary>
		public static float value
		{
			get { return (float)source.Next(0, (1 << 24) + 1) / (1 << 24); }
		}
		
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
	
	public static class Time
	{
		/// <summary>
		/// The host runs one frame each 1/60 s.
		/// </summary>
		public static float smoothDeltaTime
		{
			get { return 1f / 60f; }
		}
	}
}
