// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
namespace UnityEngine
{
	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;
		
		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}
		
		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}
		
		/// <summary>
		/// Angles in radians, applied as the engine does: about z, then x, then y.
		/// </summary>
		public static Quaternion EulerAngles(float x, float y, float z)
		{
			Quaternion qx = new Quaternion((float)System.Math.Sin(x * 0.5f), 0f, 0f, (float)System.Math.Cos(x * 0.5f));
			Quaternion qy = new Quaternion(0f, (float)System.Math.Sin(y * 0.5f), 0f, (float)System.Math.Cos(y * 0.5f));
			Quaternion qz = new Quaternion(0f, 0f, (float)System.Math.Sin(z * 0.5f), (float)System.Math.Cos(z * 0.5f));
			return qy * qx * qz;
		}
		
		/// <summary>
		/// The inverse of EulerAngles, in degrees from 0 to 360.
		/// </summary>
		internal Vector3 EulerDegrees()
		{
			float ax = (float)System.Math.Asin(Mathf.Clamp(-2f * (y * z - w * x), -1f, 1f));
			float ay = Mathf.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
			float az = Mathf.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
			return new Vector3(Wrap(ax / Mathf.Deg2Rad), Wrap(ay / Mathf.Deg2Rad), Wrap(az / Mathf.Deg2Rad));
		}
		
		static float Wrap(float degrees)
		{
			degrees %= 360f;
			return degrees < 0f ? degrees + 360f : degrees;
		}
		
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}
		
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v + w t + q x t, with t = 2 (q x v)
			Vector3 t = 2f * new Vector3(q.y * v.z - q.z * v.y, q.z * v.x - q.x * v.z, q.x * v.y - q.y * v.x);
			return v + q.w * t + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
		}
	}
}
