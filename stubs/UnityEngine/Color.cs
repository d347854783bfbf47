// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
namespace UnityEngine
{
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;
		
		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
		
		public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
		public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
		public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
		public static Color magenta { get { return new Color(1f, 0f, 1f, 1f); } }
		public static Color yellow { get { return new Color(1f, 0.92156863f, 0.015686275f, 1f); } }
		
		/// <summary>
		/// This stub compares each channel exactly, whereas Unity compares colours as a Vector4
		/// within a small tolerance.
		/// </summary>
		public static bool operator ==(Color lhs, Color rhs)
		{
			return lhs.r == rhs.r && lhs.g == rhs.g && lhs.b == rhs.b && lhs.a == rhs.a;
		}
		
		public static bool operator !=(Color lhs, Color rhs)
		{
			return !(lhs == rhs);
		}
		
		public override bool Equals(object other)
		{
			return other is Color color && this == color;
		}
		
		public override int GetHashCode()
		{
			return System.HashCode.Combine(r, g, b, a);
		}
	}
}
