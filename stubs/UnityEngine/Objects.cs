// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour and Transform. The frame loop that drives them is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal bool keepOnLoad;

		public virtual string name { get; set; }

		/// <summary>
		/// In this stub only this conversion sees destruction: Unity also overloads == so that a
		/// destroyed object equals null, but here o == null stays false for it.
		/// </summary>
		public static implicit operator bool(Object o)
		{
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component).gameObject;
			foreach (GameObject g in go.selfAndDescendants())
			{
				g.keepOnLoad = true;
			}
		}

		public static Object FindObjectOfType(Type type)
		{
			Object[] found = FindObjectsOfType(type);
			return found.Length > 0 ? found[0] : null;
		}

		/// <summary>The components of the type on the scene's active objects.</summary>
		public static Object[] FindObjectsOfType(Type type)
		{
			List<Object> found = new List<Object>();
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (go.activeInHierarchy)
				{
					foreach (Component c in go.components)
					{
						if (type.IsInstanceOfType(c))
						{
							found.Add(c);
						}
					}
				}
			}
			return found.ToArray();
		}

		/// <summary>
		/// Clones a GameObject with its children and components; references that the clone's
		/// components hold to parts of the original point to the matching parts of the clone.
		/// </summary>
		public static Object Instantiate(Object original)
		{
			GameObject source = original as GameObject ?? (original as Component).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = cloneTree(source, null, map);
			foreach (Object o in map.Values)
			{
				if (o is Component && !(o is Transform))
				{
					remap(o, map);
				}
			}
			Engine.wake(copy);
			return map[original];
		}

		private static GameObject cloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			// The clone keeps the source's name, while Unity adds "(Clone)" to it; the root clone
			// also gets no parent yet takes the source's local position, rotation and scale as its
			// own.
			GameObject copy = new GameObject(source.name);
			copy.activeSelf = source.activeSelf;
			Transform t = copy.transform;
			t.parentRaw = parent;
			if (parent != null)
			{
				parent.children.Add(t);
			}
			t.localPosition = source.transform.localPosition;
			t.localRotation = source.transform.localRotation;
			t.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = t;
			foreach (Component c in source.components)
			{
				if (c is Transform)
				{
					continue;
				}
				// MemberwiseClone copies every field, private and non-serialized ones too, whereas
				// Unity's Instantiate copies only serialized state.
				Component cc = (Component)c.MemberwiseClone();
				cc.gameObject = copy;
				cc.resetForClone();
				copy.components.Add(cc);
				map[c] = cc;
			}
			foreach (Transform child in source.transform.children)
			{
				cloneTree(child.gameObject, t, map);
			}
			return copy;
		}

		private static void remap(Object o, Dictionary<Object, Object> map)
		{
			for (Type type = o.GetType(); type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object value = f.GetValue(o);
					Object target;
					// Only fields that hold one Object or an Object array are pointed at the
					// clone; Unity also remaps references inside serialized lists.
					if (value is Object && map.TryGetValue((Object)value, out target))
					{
						f.SetValue(o, target);
					}
					else if (value is Object[])
					{
						Object[] array = (Object[])((Object[])value).Clone();
						for (int i = 0; i < array.Length; i++)
						{
							if (array[i] != null && map.TryGetValue(array[i], out target))
							{
								array[i] = target;
							}
						}
						f.SetValue(o, array);
					}
				}
			}
		}

		public override string ToString() { return name; }
	}

	public sealed class GameObject : Object
	{
		internal List<Component> components = new List<Component>();
		public bool activeSelf { get; internal set; } = true;
		private readonly Transform trans;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			trans = new Transform();
			trans.gameObject = this;
			components.Add(trans);
			Engine.objects.Add(this);
		}

		/// <summary>The scene's active object of that name; "parent/child" names a child.</summary>
		public static GameObject Find(string name)
		{
			string[] path = name.Split('/');
			foreach (GameObject go in Engine.objects.ToArray())
			{
				Transform t = go.transform;
				int i = path.Length - 1;
				while (i >= 0 && t != null && t.name == path[i])
				{
					t = t.parent;
					i--;
				}
				if (i < 0 && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public Transform transform { get { return trans; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		/// <summary>The old name of activeSelf; setting it activates this object alone.</summary>
		public bool active
		{
			get { return activeSelf; }
			set { SetActive(value); }
		}

		public bool activeInHierarchy
		{
			get { return activeSelf && (trans.parent == null || trans.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			activeSelf = value;
			Engine.wake(this);
		}

		public void SetActiveRecursively(bool value)
		{
			foreach (GameObject go in selfAndDescendants())
			{
				go.activeSelf = value;
			}
			Engine.wake(this);
		}

		internal List<GameObject> selfAndDescendants()
		{
			List<GameObject> list = new List<GameObject> { this };
			for (int i = 0; i < list.Count; i++)
			{
				foreach (Transform child in list[i].trans.children)
				{
					list.Add(child.gameObject);
				}
			}
			return list;
		}

		public T GetComponent<T>() where T : Component
		{
			return GetComponent(typeof(T)) as T;
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Inactive descendants are searched too in this stub; Unity's
		/// GetComponentsInChildren&lt;T&gt;() skips inactive objects unless includeInactive is
		/// passed.
		/// </summary>
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in selfAndDescendants())
			{
				foreach (Component c in go.components)
				{
					if (c is T)
					{
						list.Add((T)c);
					}
				}
			}
			return list.ToArray();
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T c = new T();
			c.gameObject = this;
			components.Add(c);
			Engine.wake(this);
			return c;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }

		public override string name
		{
			get { return gameObject.name; }
			set { gameObject.name = value; }
		}

		public T GetComponent<T>() where T : Component
		{
			return gameObject.GetComponent<T>();
		}

		internal virtual void resetForClone() { }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;

		internal override void resetForClone()
		{
			awoken = false;
			started = false;
		}

		/// <summary>Calls the named method of this behaviour after the delay, in game time.</summary>
		public void Invoke(string methodName, float time)
		{
			MethodInfo m = Engine.findMethod(GetType(), methodName);
			Engine.invokes.Add(new Engine.Invocation { target = this, method = m, time = Time.time + time });
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = this, routine = routine };
			Engine.coroutines.Add(c);
			c.step();
			return c;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool finished;

		/// <summary>Runs to the next yield unless it waits for an operation that has not finished.</summary>
		internal void step()
		{
			AsyncOperation wait = routine.Current as AsyncOperation;
			if (wait != null && !wait.isDone)
			{
				return;
			}
			finished = !routine.MoveNext();
		}
	}

	public class Transform : Component
	{
		internal Transform parentRaw;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		/// <summary>Setting the parent keeps the world position and rotation, as in Unity.</summary>
		public Transform parent
		{
			get { return parentRaw; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				if (parentRaw != null)
				{
					parentRaw.children.Remove(this);
				}
				parentRaw = value;
				if (value != null)
				{
					value.children.Add(this);
				}
				position = pos;
				rotation = rot;
			}
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild(int index) { return children[index]; }

		/// <summary>
		/// Only direct children match, by exact name, in this stub; Unity's equivalent lookup also
		/// accepts a path such as "a/b".
		/// </summary>
		public Transform FindChild(string childName)
		{
			foreach (Transform t in children)
			{
				if (t.name == childName)
				{
					return t;
				}
			}
			return null;
		}

		public Vector3 position
		{
			get { return parentRaw == null ? localPosition : parentRaw.TransformPoint(localPosition); }
			set { localPosition = parentRaw == null ? value : parentRaw.InverseTransformPoint(value); }
		}

		public Quaternion rotation
		{
			get { return parentRaw == null ? localRotation : parentRaw.rotation * localRotation; }
			set { localRotation = parentRaw == null ? value : Quaternion.Inverse(parentRaw.rotation) * value; }
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 r = localPosition + localRotation * Vector3.Scale(localScale, p);
			return parentRaw == null ? r : parentRaw.TransformPoint(r);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 q = parentRaw == null ? p : parentRaw.InverseTransformPoint(p);
			Vector3 r = Quaternion.Inverse(localRotation) * (q - localPosition);
			return new Vector3(r.x / localScale.x, r.y / localScale.y, r.z / localScale.z);
		}
	}
}
