// Stand-in for the Unity engine (UnityEngine): the scene, the frame and the level loads that the
// engine runs, and the calls with which the host (the project's settings, its scenes and the
// player's device) drives them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Action> levels = new List<Action>();
		internal static int loadedLevel;
		internal static int pendingLevel = -1;
		static readonly List<Object> doomed = new List<Object>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
		static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
		static bool building;
		
		/// <summary>
		/// Registers the builder of the next level index, as a scene of the project's build.
		/// </summary>
		public static void AddLevel(Action build)
		{
			levels.Add(build);
		}
		
		public static void NameLayer(int layer, string name)
		{
			LayerMask.names[layer] = name;
		}
		
		/// <summary>
		/// Keeps the object and its children out of the scene: never found, advanced or woken.
		/// </summary>
		public static GameObject Prefab(GameObject original)
		{
			original.prefab = true;
			return original;
		}
		
		/// <summary>
		/// Forgets the scene, the levels, the layers and the device, as a new start of the program.
		/// </summary>
		public static void Reset()
		{
			objects.Clear();
			levels.Clear();
			doomed.Clear();
			touching.Clear();
			loadedLevel = 0;
			pendingLevel = -1;
			Array.Clear(LayerMask.names);
			Input.Clear();
		}
		
		/// <summary>
		/// One frame: Start, Update, triggers, the destroys that are due, then a pending level load.
		/// </summary>
		public static void Frame()
		{
			foreach (MonoBehaviour behaviour in Find<MonoBehaviour>())
			{
				if (!behaviour.started && behaviour.enabled)
				{
					behaviour.started = true;
					Send(behaviour, "Start");
				}
			}
			
			foreach (MonoBehaviour behaviour in Find<MonoBehaviour>())
			{
				if (behaviour.enabled)
					Send(behaviour, "Update");
			}
			
			Triggers();
			
			foreach (Object obj in doomed.ToArray())
			{
				if (obj.destroyDelay > 0f)
				{
					obj.destroyDelay = Mathf.Max(obj.destroyDelay - Time.smoothDeltaTime, 0f);
					continue;
				}
				doomed.Remove(obj);
				Kill(obj);
			}
			
			if (pendingLevel >= 0)
				Load();
			Input.EndFrame();
		}
		
		internal static List<T> Find<T>()
		{
			List<T> found = new List<T>();
			foreach (GameObject obj in objects.ToArray())
			{
				if (InScene(obj))
					found.AddRange(obj.components.OfType<T>());
			}
			return found;
		}
		
		static bool InScene(GameObject obj)
		{
			for (Transform node = obj.transform; node is not null; node = node.parentTransform)
			{
				if (node.gameObject.prefab)
					return false;
			}
			return !obj.destroyed;
		}
		
		internal static void Added(Component component)
		{
			if (!building && component is MonoBehaviour behaviour && InScene(component.gameObject))
				Send(behaviour, "Awake");
		}
		
		internal static void Doom(Object obj, float delay)
		{
			if (obj.destroyDelay < 0f)
				doomed.Add(obj);
			obj.destroyDelay = obj.destroyDelay < 0f ? Mathf.Max(delay, 0f) : Mathf.Min(obj.destroyDelay, delay);
		}
		
		static void Kill(Object obj)
		{
			Component component = obj as Component;
			if (component is not null)
			{
				component.destroyed = true;
				component.owner.components.Remove(component);
				return;
			}
			
			GameObject root = (GameObject)obj;
			root.transform.parent = null;
			foreach (Transform node in root.transform.GetComponentsInChildren<Transform>())
			{
				MarkDestroyed(node.gameObject);
				objects.Remove(node.gameObject);
			}
		}
		
		static void MarkDestroyed(GameObject obj)
		{
			obj.destroyed = true;
			foreach (Component component in obj.components)
				component.destroyed = true;
		}
		
		/// <summary>
		/// Destroys every object, runs the level's builder, then wakes what it built.
		/// </summary>
		static void Load()
		{
			foreach (GameObject obj in objects)
				MarkDestroyed(obj);
			objects.Clear();
			doomed.Clear();
			touching.Clear();
			
			loadedLevel = pendingLevel;
			pendingLevel = -1;
			building = true;
			levels[loadedLevel]();
			building = false;
			
			foreach (MonoBehaviour behaviour in Find<MonoBehaviour>())
				Send(behaviour, "Awake");
		}
		
		/// <summary>
		/// Copies the original's object and its children with every component; references inside the
		/// copied objects point at the copies, lists are copied too. The copy is woken at once.
		/// </summary>
		internal static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original as GameObject ?? ((Component)original).gameObject;
			Dictionary<object, object> copies = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<GameObject> made = new List<GameObject>();
			Shell(source, copies, made);
			foreach (KeyValuePair<object, object> pair in copies)
				CopyFields(pair.Key, pair.Value, copies);
			
			Transform root = ((GameObject)copies[source]).transform;
			root.gameObject.prefab = false;
			root.parentTransform = null;
			root.localPosition = position;
			root.localRotation = rotation;
			
			foreach (GameObject obj in made)
				SendAll(obj, "Awake");
			return (Object)copies[original];
		}
		
		static void Shell(GameObject source, Dictionary<object, object> copies, List<GameObject> made)
		{
			GameObject copy = new GameObject(source.name);
			copies[source] = copy;
			made.Add(copy);
			foreach (Component component in source.components)
				copies[component] = component is Transform ? copy.transform : Activator.CreateInstance(component.GetType());
			foreach (Transform child in source.transform.children)
				Shell(child.gameObject, copies, made);
		}
		
		static void CopyFields(object source, object copy, Dictionary<object, object> copies)
		{
			for (Type type = source.GetType(); type != typeof(Object); type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = field.GetValue(source);
					object mapped;
					if (value != null && copies.TryGetValue(value, out mapped))
						value = mapped;
					else if (value is IList list && value.GetType().IsGenericType)
					{
						IList copiedList = (IList)Activator.CreateInstance(value.GetType());
						foreach (object item in list)
							copiedList.Add(item != null && copies.TryGetValue(item, out mapped) ? mapped : item);
						value = copiedList;
					}
					field.SetValue(copy, value);
				}
			}
		}
		
		/// <summary>
		/// For each pair of colliders on different objects whose layers collide, at least one a trigger,
		/// that touch: OnTriggerEnter the first frame, OnTriggerStay after, OnTriggerExit when they part.
		/// </summary>
		static void Triggers()
		{
			List<Collider> colliders = Find<Collider>().Where(collider => collider.enabled).ToList();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i];
					Collider b = colliders[j];
					if (a.gameObject == b.gameObject || !(a.isTrigger || b.isTrigger) || !Physics.Collide(a.gameObject.layer, b.gameObject.layer) || !Touch(a.bounds, b.bounds))
						continue;
					
					now.Add((a, b));
					Message(a, b, touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter");
				}
			}
			
			foreach ((Collider a, Collider b) in touching)
			{
				if (!now.Contains((a, b)) && !a.destroyed && !b.destroyed)
					Message(a, b, "OnTriggerExit");
			}
			touching = now;
		}
		
		static bool Touch(Bounds a, Bounds b)
		{
			for (int axis = 0; axis < 3; axis++)
			{
				if (a.min[axis] > b.max[axis] + CharacterController.Skin || b.min[axis] > a.max[axis] + CharacterController.Skin)
					return false;
			}
			return true;
		}
		
		// The newer object hears of it first.
		static void Message(Collider older, Collider newer, string name)
		{
			SendAll(newer.gameObject, name, older);
			SendAll(older.gameObject, name, newer);
		}
		
		internal static void SendAll(GameObject obj, string name, params object[] arguments)
		{
			foreach (MonoBehaviour behaviour in obj.components.OfType<MonoBehaviour>().ToArray())
				Send(behaviour, name, arguments);
		}
		
		/// <summary>
		/// Calls the behaviour's method of that name, private ones too. An object that goes at the end
		/// of this frame hears nothing more. A message that throws is printed with its stack.
		/// </summary>
		static void Send(MonoBehaviour behaviour, string name, params object[] arguments)
		{
			for (Transform node = behaviour.transform; node is not null; node = node.parentTransform)
			{
				if (node.gameObject.destroyDelay == 0f)
					return;
			}
			if (behaviour.destroyed)
				return;
			
			MethodInfo method;
			if (!messages.TryGetValue((behaviour.GetType(), name), out method))
			{
				for (Type type = behaviour.GetType(); method == null && type != typeof(MonoBehaviour); type = type.BaseType)
					method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.FirstOrDefault(candidate => candidate.Name == name && candidate.GetParameters().Length == arguments.Length);
				messages[(behaviour.GetType(), name)] = method;
			}
			
			try
			{
				method?.Invoke(behaviour, arguments);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException);
			}
		}
	}
}
