// Stand-in for the Unity engine, not the engine itself: scene objects, behaviours, coroutines and the
// frame loop, with only the members that the game's scripts and its example host call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// The engine's frame loop: one call runs one frame, the other clears the scene.
	/// </summary>
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>();

		/// <summary>
		/// Calls Start once and then Update on each behaviour of an active object, then resumes the
		/// coroutines whose wait has run out.
		/// </summary>
		public static void runFrame(float deltaTime)
		{
			Time.deltaTime = deltaTime;
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject obj in objects.ToArray())
			{
				foreach (Component component in obj.components)
				{
					if (component is MonoBehaviour behaviour) behaviours.Add(behaviour);
				}
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				if (behaviour.gameObject.activeInHierarchy) behaviour.runFrame();
			}
			foreach (MonoBehaviour behaviour in behaviours)
			{
				behaviour.resumeCoroutines();
			}
		}

		/// <summary>
		/// Drops every object and behaviour, as loading a new scene does.
		/// </summary>
		public static void clearScene()
		{
			objects.Clear();
		}
	}

	public static class Time
	{
		public static float deltaTime { get; internal set; }
	}

	public class GameObject
	{
		public string name;
		public Transform transform;
		internal List<Component> components = new List<Component>();
		private bool active = true;

		public GameObject(string name)
		{
			this.name = name;
			// Every object of this game is a UI element, so its transform is a RectTransform.
			transform = AddComponent<RectTransform>();
			Engine.objects.Add(this);
		}

		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			active = value;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in components)
			{
				if (component is T found) return found;
			}
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			return component;
		}
	}

	public class Component
	{
		public GameObject gameObject;
		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T>()
		{
			return gameObject.GetComponent<T>();
		}
	}

	/// <summary>
	/// Enumerates its children, as the engine's Transform does.
	/// </summary>
	public class Transform : Component, IEnumerable
	{
		public Transform parent { get; private set; }
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		private List<Transform> children = new List<Transform>();

		public void SetParent(Transform newParent)
		{
			if (parent != null) parent.children.Remove(this);
			parent = newParent;
			if (parent != null) parent.children.Add(this);
		}

		public IEnumerator GetEnumerator()
		{
			return children.GetEnumerator();
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 anchoredPosition;
		public Vector2 sizeDelta;
	}

	public class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	internal class Coroutine
	{
		public string name;
		public IEnumerator routine;
		public float waitLeft;
	}

	/// <summary>
	/// Start and Update are found by name, private too, as the engine finds them.
	/// </summary>
	public class MonoBehaviour : Component
	{
		private const BindingFlags anyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
		private bool started = false;
		// Looked up once, at the first frame, rather than every frame.
		private MethodInfo updateMethod;
		private List<Coroutine> coroutines = new List<Coroutine>();

		/// <summary>
		/// Runs the named IEnumerator method up to its first yield at once.
		/// </summary>
		public void StartCoroutine(string methodName)
		{
			Coroutine coroutine = new Coroutine();
			coroutine.name = methodName;
			coroutine.routine = (IEnumerator)GetType().GetMethod(methodName, anyInstance).Invoke(this, null);
			coroutines.Add(coroutine);
			step(coroutine);
		}

		public void StopCoroutine(string methodName)
		{
			coroutines.RemoveAll(coroutine => coroutine.name == methodName);
		}

		internal void runFrame()
		{
			if (!started)
			{
				started = true;
				updateMethod = findMethod("Update");
				MethodInfo startMethod = findMethod("Start");
				if (startMethod != null) startMethod.Invoke(this, null);
			}
			if (updateMethod != null) updateMethod.Invoke(this, null);
		}

		internal void resumeCoroutines()
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
			{
				coroutine.waitLeft -= Time.deltaTime;
				// A coroutine resumed earlier in this loop may have stopped this one.
				if (coroutine.waitLeft <= 0f && coroutines.Contains(coroutine)) step(coroutine);
			}
		}

		// Runs to the next yield; a WaitForSeconds sets how long to wait, anything else waits a frame.
		private void step(Coroutine coroutine)
		{
			if (!coroutine.routine.MoveNext())
			{
				coroutines.Remove(coroutine);
				return;
			}
			WaitForSeconds wait = coroutine.routine.Current as WaitForSeconds;
			coroutine.waitLeft = (wait != null) ? wait.seconds : 0f;
		}

		private MethodInfo findMethod(string methodName)
		{
			return GetType().GetMethod(methodName, anyInstance, null, Type.EmptyTypes, null);
		}
	}
}
