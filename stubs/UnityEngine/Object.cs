// Stand-in for Unity's engine (UnityEngine): the base object, components, behaviours and coroutine handles.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
#pragma warning disable CS0660, CS0661
	/// <summary>
	/// Imitates Unity's base object, component, behaviour and coroutine classes; as in Unity, a
	/// destroyed object compares equal to null and converts to false, so checks such as if (obj)
	/// skip it.
	/// </summary>
	public class Object {
		internal bool destroyed;
		string ownName = "";

		public virtual string name {
			get { return ownName; }
			set { ownName = value; }
		}

		internal Object ShallowCopy () {
			return (Object)MemberwiseClone();
		}

		public override string ToString () {
			return name + " (" + GetType().Name + ")";
		}

		public static bool operator == (Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}

		public static implicit operator bool (Object o) {
			return o != null;
		}

		public static void Destroy (Object obj) {
			if (obj != null) Engine.DestroyLater(obj);
		}

		public static void DestroyObject (Object obj) {
			Destroy(obj);
		}

		/// <summary>
		/// Empty in this stub, so the target gets no special keeping, unlike Unity, where this
		/// keeps the object alive when a new scene loads.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) {
		}

		public static T Instantiate<T> (T original) where T : Object {
			return Cloner.Clone(original, null, null);
		}

		public static T Instantiate<T> (T original, Vector3 position, Quaternion rotation) where T : Object {
			return Cloner.Clone(original, position, rotation);
		}

		public static T FindObjectOfType<T> () where T : Object {
			foreach (GameObject go in Engine.AllObjects) {
				if (!go.activeInHierarchy) continue;
				if (go is T g) return g;
				foreach (Component c in go.components)
					if (c is T t) return t;
			}
			return null;
		}
	}

#pragma warning restore CS0660, CS0661

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform {
			get { return gameObject == null ? null : gameObject.transform; }
		}

		public override string name {
			get { return gameObject == null ? base.name : gameObject.name; }
			set { if (gameObject == null) base.name = value; else gameObject.name = value; }
		}

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T> () {
			return gameObject.GetComponentInChildren<T>();
		}
	}

	public class Behaviour : Component {
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) mb.RefreshEnabled();
			}
		}

		public bool isActiveAndEnabled {
			get { return isEnabled && gameObject != null && gameObject.activeInHierarchy; }
		}
	}

	public class MonoBehaviour : Behaviour {
		internal bool awoken, started, onEnabled;
		internal Messages messages;
		internal Action update, lateUpdate;

		internal void Awaken () {
			if (!awoken) {
				awoken = true;
				Engine.Call(this, messages.Awake);
			}
			RefreshEnabled();
		}

		internal void RefreshEnabled () {
			if (!awoken || destroyed) return;
			bool live = enabled && gameObject.activeInHierarchy;
			if (live == onEnabled) return;
			onEnabled = live;
			Engine.Call(this, live ? messages.OnEnable : messages.OnDisable);
		}

		public Coroutine StartCoroutine (IEnumerator routine) {
			return Engine.StartCoroutine(this, routine, null);
		}

		public Coroutine StartCoroutine (string methodName) {
			var m = Messages.Find(GetType(), methodName, 0);
			if (m == null) {
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Engine.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
		}

		public void StopCoroutine (string methodName) {
			Engine.StopCoroutines(this, methodName);
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class YieldInstruction {
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string methodName;
		internal bool done;
		internal int readyFrame;
		internal double resumeTime;
		internal Coroutine waitFor;
	}
}
