// Stand-in for the Unity engine's Object, Component, Behaviour, MonoBehaviour and coroutines (the game's engine is not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		[SerializeField]
		string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		public int GetInstanceID()
		{
			return id;
		}

		public override int GetHashCode()
		{
			return id;
		}

		// A destroyed object equals null, as in the engine.
		public override bool Equals(object other)
		{
			return other is Object ? this == (Object)other : other == null && destroyed;
		}

		public override string ToString()
		{
			// This gives the short type name, as in "Player (GameObject)", while Unity prints the
			// full one, as in "Player (UnityEngine.GameObject)".
			return name + " (" + GetType().Name + ")";
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.destroyed;
		}

		public static bool operator ==(Object a, Object b)
		{
			return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b)
		{
			return !(a == b);
		}

		public static implicit operator bool(Object o)
		{
			return !IsNull(o);
		}

		public static void Destroy(Object obj)
		{
			if (obj)
			{
				EngineHost.DestroyLater(obj);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			if (obj)
			{
				EngineHost.DestroyNow(obj, true);
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go)
			{
				go.transform.root.gameObject.kept = true;
			}
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static Object FindObjectOfType(Type type)
		{
			return FindObjectsOfType(type).FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
		}

		// Objects on active game objects only, as the engine finds them.
		public static Object[] FindObjectsOfType(Type type)
		{
			return EngineHost.LiveObjects().SelectMany(go => go.components.Cast<Object>().Prepend(go)).Where(type.IsInstanceOfType).ToArray();
		}

		public static Object Instantiate(Object original)
		{
			return EngineHost.Clone(original);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)EngineHost.Clone(original);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		internal bool awoken, started, live;

		public Transform transform { get { return gameObject.transform; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}

		public Component GetComponent(Type type)
		{
			return gameObject.GetComponent(type);
		}

		public T GetComponentInChildren<T>()
		{
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Behaviour : Component
	{
		[SerializeField]
		bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled != value)
				{
					m_Enabled = value;
					EngineHost.Refresh(this);
				}
			}
		}

		public bool isActiveAndEnabled { get { return live; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			return Begin((IEnumerator)EngineHost.FindMethod(GetType(), methodName).Invoke(this, null), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var c = new Coroutine(routine, methodName);
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(IEnumerator routine)
		{
			Stop(c => c.routine == routine);
		}

		public void StopCoroutine(string methodName)
		{
			Stop(c => c.method == methodName);
		}

		public void StopAllCoroutines()
		{
			Stop(c => true);
		}

		void Stop(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines.Where(which).ToList())
			{
				c.done = true;
				coroutines.Remove(c);
			}
		}
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// A running coroutine: resumed by the frame loop after Update (or at the end of the frame).
	public sealed class Coroutine : YieldInstruction
	{
		internal readonly IEnumerator routine;
		internal readonly string method;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done, atEndOfFrame;
		internal int steppedFrame;
		float resumeAt = -1;
		Coroutine waitFor;

		internal Coroutine(IEnumerator routine, string method)
		{
			this.routine = routine;
			this.method = method;
			stack.Push(routine);
		}

		internal bool Due(bool endOfFrame)
		{
			if (done || atEndOfFrame != endOfFrame || (!endOfFrame && steppedFrame == Time.frameCount))
			{
				return false;
			}
			return waitFor != null ? waitFor.done : Time.time >= resumeAt;
		}

		internal void Step()
		{
			steppedFrame = Time.frameCount;
			resumeAt = -1;
			waitFor = null;
			atEndOfFrame = false;
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					done = true;
					EngineHost.Report(e);
					return;
				}
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					stack.Push(nested);
					continue;
				}
				if (y is WaitForSeconds w)
				{
					resumeAt = Time.time + w.seconds;
				}
				atEndOfFrame = y is WaitForEndOfFrame;
				waitFor = y as Coroutine;
				return;
			}
		}
	}
}
