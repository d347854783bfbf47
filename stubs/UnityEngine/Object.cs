// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
namespace UnityEngine
{
	public class Object
	{
		// The stand-in's own bookkeeping, which Instantiate does not copy.
		internal bool destroyed;
		internal float destroyDelay = -1f;
		internal bool started;
		
		/// <summary>
		/// A destroyed object counts as null, as in the engine.
		/// </summary>
		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}
		
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		
		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}
		
		public override bool Equals(object other)
		{
			return base.Equals(other);
		}
		
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		
		static bool IsNull(Object o)
		{
			return o is null || o.destroyed;
		}
		
		/// <summary>
		/// Copies the original's object and its children into the scene and wakes the copies.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Instantiate(original, position, rotation);
		}
		
		/// <summary>
		/// The object goes at the end of the frame in which t seconds have run out.
		/// </summary>
		public static void Destroy(Object obj, float t = 0f)
		{
			Engine.Doom(obj, t);
		}
		
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Engine.Find<T>().ToArray();
		}
	}
}
