// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
// Colliders are boxes aligned with the axes.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Bounds
	{
		public Vector3 center;
		public Vector3 size;
		
		public Bounds(Vector3 center, Vector3 size)
		{
			this.center = center;
			this.size = size;
		}
		
		public Vector3 min
		{
			get { return center - size * 0.5f; }
		}
		
		public Vector3 max
		{
			get { return center + size * 0.5f; }
		}
		
		public bool Contains(Vector3 point)
		{
			Vector3 low = min;
			Vector3 high = max;
			return point.x >= low.x && point.x <= high.x && point.y >= low.y && point.y <= high.y && point.z >= low.z && point.z <= high.z;
		}
	}
	
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = new Vector3(1f, 1f, 1f);
		
		/// <summary>
		/// Built from the transform's position alone, so rotation and scale are ignored, and it is
		/// still computed while the collider is disabled. Unity's world bounds take in both, and
		/// are empty for a disabled collider.
		/// </summary>
		public Bounds bounds
		{
			get { return new Bounds(transform.position + center, size); }
		}
	}
	
	public class BoxCollider : Collider
	{
	}
	
	public class ControllerColliderHit
	{
		public Vector3 normal;
	}
	
	public class CharacterController : Collider
	{
		// How far apart two boxes may be and still touch.
		internal const float Skin = 1e-4f;
		
		public bool detectCollisions = true;
		
		/// <summary>
		/// Moves along x, then y, then z, stopping at the first non-trigger collider of another object
		/// whose layer collides with this one, and sends OnControllerColliderHit for each surface met.
		/// </summary>
		public void Move(Vector3 motion)
		{
			// Unity's Move returns CollisionFlags and slides a capsule, using its slope limit and
			// step offset. This one returns nothing and sweeps a box one axis at a time.
			List<Collider> walls = new List<Collider>();
			foreach (Collider other in FindObjectsOfType<Collider>())
			{
				CharacterController controller = other as CharacterController;
				if (detectCollisions && other.enabled && !other.isTrigger && other.gameObject != gameObject
					&& Physics.Collide(other.gameObject.layer, gameObject.layer) && (controller is null || controller.detectCollisions))
					walls.Add(other);
			}
			
			for (int axis = 0; axis < 3; axis++)
			{
				float step = motion[axis];
				if (step == 0f)
					continue;
				
				Bounds box = bounds;
				bool hit = false;
				foreach (Collider wall in walls)
				{
					Bounds other = wall.bounds;
					if (!Across(box, other, axis))
						continue;
					
					float gap = step > 0f ? other.min[axis] - box.max[axis] : other.max[axis] - box.min[axis];
					if (step > 0f ? gap >= -Skin && gap < step : gap <= Skin && gap > step)
					{
						step = step > 0f ? Mathf.Max(gap, 0f) : Mathf.Min(gap, 0f);
						hit = true;
					}
				}
				
				Vector3 position = transform.position;
				position[axis] += step;
				transform.position = position;
				
				if (hit)
				{
					ControllerColliderHit contact = new ControllerColliderHit();
					contact.normal[axis] = motion[axis] > 0f ? -1f : 1f;
					Engine.SendAll(gameObject, "OnControllerColliderHit", contact);
				}
			}
		}
		
		// The two boxes overlap on every axis but the one moved along.
		static bool Across(Bounds a, Bounds b, int axis)
		{
			for (int other = 0; other < 3; other++)
			{
				if (other != axis && (a.min[other] >= b.max[other] - Skin || b.min[other] >= a.max[other] - Skin))
					return false;
			}
			return true;
		}
	}
	
	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;
		
		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}
	
	public struct RaycastHit
	{
		public Vector3 point;
	}
	
	public static class LayerMask
	{
		internal static readonly string[] names = new string[32];
		
		public static int NameToLayer(string layerName)
		{
			return System.Array.IndexOf(names, layerName);
		}
	}
	
	public static class Physics
	{
		static readonly bool[,] ignored = new bool[32, 32];
		
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			ignored[layer1, layer2] = ignore;
			ignored[layer2, layer1] = ignore;
		}
		
		internal static bool Collide(int layer1, int layer2)
		{
			return !ignored[layer1, layer2];
		}
		
		public static bool Raycast(Ray ray, float maxDistance, int layerMask)
		{
			RaycastHit hitInfo;
			return Raycast(ray, out hitInfo, maxDistance, layerMask);
		}
		
		/// <summary>
		/// The nearest collider on the mask's layers within maxDistance; one that holds the ray's
		/// origin inside it is not hit.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (Collider collider in Object.FindObjectsOfType<Collider>())
			{
				if (!collider.enabled || (layerMask & (1 << collider.gameObject.layer)) == 0)
					continue;
				
				Bounds box = collider.bounds;
				float enter = 0f;
				float exit = maxDistance;
				bool inside = true;
				for (int axis = 0; axis < 3 && enter <= exit; axis++)
				{
					float start = ray.origin[axis];
					float step = ray.direction[axis];
					inside &= start > box.min[axis] && start < box.max[axis];
					if (step == 0f)
					{
						if (start < box.min[axis] || start > box.max[axis])
							enter = float.MaxValue;
						continue;
					}
					
					float near = (box.min[axis] - start) / step;
					float far = (box.max[axis] - start) / step;
					enter = Mathf.Max(enter, Mathf.Min(near, far));
					exit = Mathf.Min(exit, Mathf.Max(near, far));
				}
				
				if (!inside && enter < exit && enter < nearest)
				{
					nearest = enter;
					hitInfo.point = ray.origin + ray.direction * enter;
				}
			}
			return nearest != float.MaxValue;
		}
	}
}
