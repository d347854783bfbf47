// Stand-in for the Unity engine (UnityEngine): only the members this project calls, doing their real work.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GameObject : Object
	{
		public string name;
		public int layer;
		internal bool prefab;
		internal List<Component> components = new List<Component>();
		
		/// <summary>
		/// A new object is in the scene, with a Transform at the origin.
		/// </summary>
		public GameObject(string name)
		{
			this.name = name;
			AddComponent<Transform>();
			Engine.objects.Add(this);
		}
		
		public Transform transform
		{
			get { return (Transform)components[0]; }
		}
		
		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.owner = this;
			components.Add(component);
			Engine.Added(component);
			return component;
		}
		
		public T GetComponent<T>()
		{
			return components.OfType<T>().FirstOrDefault();
		}
	}
	
	public class Component : Object
	{
		internal GameObject owner;
		
		public GameObject gameObject
		{
			get { return owner; }
		}
		
		public Transform transform
		{
			get { return owner.transform; }
		}
		
		public T GetComponent<T>()
		{
			return owner.GetComponent<T>();
		}
		
		/// <summary>
		/// This object's components and those of all its descendants, parents first.
		/// </summary>
		public T[] GetComponentsInChildren<T>()
		{
			List<T> found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}
		
		static void Collect<T>(Transform node, List<T> found)
		{
			found.AddRange(node.gameObject.components.OfType<T>());
			foreach (Transform child in node.children)
				Collect(child, found);
		}
	}
	
	public class Behaviour : Component
	{
		public bool enabled = true;
	}
	
	public class MonoBehaviour : Behaviour
	{
		public static void print(object message)
		{
			System.Console.WriteLine(message);
		}
	}
	
	public class Renderer : Component
	{
		public bool enabled = true;
	}
	
	public class ParticleSystem : Component
	{
		public bool enableEmission = true;
	}
	
	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		
		/// <summary>
		/// Setting it keeps the world position, as in the engine.
		/// </summary>
		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform is not null)
					parentTransform.children.Remove(this);
				parentTransform = value;
				if (value is not null)
					value.children.Add(this);
				position = world;
			}
		}
		
		public Vector3 position
		{
			get { return parentTransform is null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform is null ? value : value - parentTransform.position; }
		}
		
		public Vector3 localEulerAngles
		{
			get { return localRotation.EulerDegrees(); }
			set { localRotation = Quaternion.EulerAngles(value.x * Mathf.Deg2Rad, value.y * Mathf.Deg2Rad, value.z * Mathf.Deg2Rad); }
		}
		
		/// <summary>
		/// Moves along the object's own axes.
		/// </summary>
		public void Translate(Vector3 translation)
		{
			localPosition += localRotation * translation;
		}
	}
	
	public class Camera : Behaviour
	{
		/// <summary>
		/// The first enabled camera in the scene.
		/// </summary>
		public static Camera main
		{
			get { return FindObjectsOfType<Camera>().FirstOrDefault(camera => camera.enabled); }
		}
		
		/// <summary>
		/// The camera's position is the view's lower-left corner, at 100 pixels a world unit.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.position + new Vector3(position.x / 100f, position.y / 100f, position.z);
		}
	}
}
