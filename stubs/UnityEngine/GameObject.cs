// Stand-in for Unity's GameObject: components, hierarchy activity, lookup and messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal List<Component> components = new List<Component>();
		bool selfActive = true;

		public Transform transform { get; private set; }
		public int layer;

		public GameObject () : this("New Game Object") {
		}

		public GameObject (string name) : this(name, typeof(Transform)) {
		}

		internal GameObject (string name, Type transformType) {
			this.name = name;
			transform = (Transform)Activator.CreateInstance(transformType, true);
			transform.gameObject = this;
			components.Add(transform);
			Engine.Register(this);
		}

		public GameObject gameObject {
			get { return this; }
		}

		public bool activeSelf {
			get { return selfActive; }
			internal set { selfActive = value; }
		}

		public bool activeInHierarchy {
			get {
				for (Transform t = transform; t != null; t = t.parentTransform)
					if (!t.gameObject.selfActive) return false;
				return !destroyed;
			}
		}

		public void SetActive (bool value) {
			if (selfActive == value) return;
			bool parentActive = transform.parentTransform == null || transform.parentTransform.gameObject.activeInHierarchy;
			selfActive = value;
			if (parentActive) Engine.ActiveChanged(this, value);
		}

		public T GetComponent<T> () {
			foreach (Component c in components)
				if (c is T t) return t;
			return default(T);
		}

		public T[] GetComponents<T> () {
			var list = new List<T>();
			foreach (Component c in components)
				if (c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T> () {
			if (!activeInHierarchy) return default(T);
			T found = GetComponent<T>();
			if (found != null) return found;
			foreach (Transform child in transform.children) {
				found = child.gameObject.GetComponentInChildren<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T GetComponentInParent<T> () {
			for (Transform t = transform; t != null; t = t.parentTransform) {
				T found = t.gameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent (Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) return ReplaceTransform(type);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is MonoBehaviour mb) Engine.Added(mb);
			return c;
		}

		internal void Attach (Component c) {
			c.gameObject = this;
			components.Add(c);
		}

		internal Transform ReplaceTransform (Type type) {
			Transform old = transform;
			var t = (Transform)Activator.CreateInstance(type, true);
			t.gameObject = this;
			t.TakeOver(old);
			components[components.IndexOf(old)] = t;
			old.destroyed = true;
			transform = t;
			return t;
		}

		public static GameObject Find (string name) {
			foreach (GameObject go in Engine.AllObjects)
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		/// <summary>
		/// The options argument is ignored. With RequireReceiver, Unity logs an error when no
		/// component has the method, which this never does.
		/// </summary>
		public void SendMessage (string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			foreach (Component c in components.ToArray()) {
				if (!(c is MonoBehaviour) || c.destroyed) continue;
				MethodInfo m = Messages.Find(c.GetType(), methodName, 1) ?? Messages.Find(c.GetType(), methodName, 0);
				if (m == null) continue;
				var parameters = m.GetParameters().Length == 1 ? new object[] { value } : null;
				Engine.Call(c, m, parameters);
			}
		}
	}
}
