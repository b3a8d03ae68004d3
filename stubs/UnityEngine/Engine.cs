// Stand-in for Unity's player loop (UnityEngine): the frame loop, lifecycle messages, coroutines and destruction the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static List<Object> pendingDestroy = new List<Object>();
		static List<MonoBehaviour> loadCreated = new List<MonoBehaviour>();
		static bool loading;
		internal static int suspend;

		public static string RequestedScene { get; set; }

		public static IEnumerable<GameObject> AllObjects {
			get { return objects.ToArray(); }
		}

		public static void Reset () {
			foreach (GameObject go in objects) {
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			foreach (Coroutine c in coroutines) c.done = true;
			objects.Clear();
			behaviours.Clear();
			coroutines.Clear();
			pendingDestroy.Clear();
			loadCreated.Clear();
			loading = false;
			suspend = 0;
			Time.Reset();
			RequestedScene = null;
			Input.mousePosition = Vector3.zero;
			Physics.Reset();
		}

		public static void BeginLoad () {
			loading = true;
		}

		public static void EndLoad () {
			loading = false;
			var created = loadCreated.ToArray();
			loadCreated.Clear();
			foreach (MonoBehaviour mb in created)
				if (!mb.destroyed && mb.gameObject.activeInHierarchy) mb.Awaken();
		}

		public static void Step (float dt) {
			Time.Advance(dt);
			bool startedAny = true;
			while (startedAny) {
				startedAny = false;
				foreach (MonoBehaviour mb in behaviours.ToArray()) {
					if (mb.started || !mb.awoken || mb.destroyed || !mb.isActiveAndEnabled) continue;
					mb.started = true;
					startedAny = true;
					Call(mb, mb.messages.Start);
				}
			}
			RunAll(mb => mb.update);
			foreach (Coroutine c in coroutines.ToArray())
				if (!c.done && Time.frameCount >= c.readyFrame && Time.timeD + 1e-5 >= c.resumeTime && (c.waitFor == null || c.waitFor.done))
					Advance(c);
			coroutines.RemoveAll(c => c.done);
			RunAll(mb => mb.lateUpdate);
			// Physics runs once here, after LateUpdate, with the frame's scaled deltaTime. Unity
			// instead steps physics before Update, in fixed steps of fixedDeltaTime with
			// FixedUpdate calls, and this stub never calls FixedUpdate.
			Physics.Simulate(Time.deltaTime);
			while (pendingDestroy.Count > 0) {
				var batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		static void RunAll (Func<MonoBehaviour, Action> pick) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				Action a = pick(mb);
				if (a == null || !mb.started || mb.destroyed || !mb.isActiveAndEnabled) continue;
				try {
					a();
				} catch (Exception e) {
					Debug.LogException(e);
				}
			}
		}

		internal static void Call (Object target, MethodInfo m, object[] args = null) {
			if (m == null) return;
			try {
				m.Invoke(target, args);
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
			}
		}

		internal static void Register (GameObject go) {
			objects.Add(go);
		}

		internal static void Added (MonoBehaviour mb) {
			mb.messages = Messages.For(mb.GetType());
			mb.update = (Action)mb.messages.Update?.CreateDelegate(typeof(Action), mb);
			mb.lateUpdate = (Action)mb.messages.LateUpdate?.CreateDelegate(typeof(Action), mb);
			behaviours.Add(mb);
			if (loading) loadCreated.Add(mb);
			else if (suspend == 0 && mb.gameObject.activeInHierarchy) mb.Awaken();
		}

		internal static void ActiveChanged (GameObject go, bool nowActive) {
			if (loading) return;
			foreach (Component c in go.components.ToArray()) {
				if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
				if (nowActive) mb.Awaken();
				else {
					mb.RefreshEnabled();
					StopCoroutines(mb, null);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActiveChanged(child.gameObject, nowActive);
		}

		internal static void DestroyLater (Object o) {
			if (!pendingDestroy.Contains(o)) pendingDestroy.Add(o);
		}

		static void DestroyNow (Object o) {
			if (o.destroyed) return;
			if (o is GameObject go) {
				foreach (Component c in go.components.ToArray())
					if (c is MonoBehaviour mb) DestroyNow(mb);
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				Transform parent = go.transform.parentTransform;
				if (parent != null) parent.children.Remove(go.transform);
				go.transform.parentTransform = null;
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
				objects.Remove(go);
			} else if (o is Transform) {
				Debug.LogError("Can't destroy Transform component of '" + o.name + "'.");
			} else if (o is Component comp) {
				if (comp is MonoBehaviour mb) {
					if (mb.onEnabled) {
						mb.onEnabled = false;
						Call(mb, mb.messages.OnDisable);
					}
					if (mb.awoken) Call(mb, mb.messages.OnDestroy);
					StopCoroutines(mb, null);
					behaviours.Remove(mb);
				}
				comp.destroyed = true;
				if (comp.gameObject != null && !comp.gameObject.destroyed) comp.gameObject.components.Remove(comp);
			} else {
				o.destroyed = true;
			}
		}

		internal static Coroutine StartCoroutine (MonoBehaviour owner, IEnumerator routine, string methodName) {
			if (routine == null) return null;
			if (owner.gameObject == null || !owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance (Coroutine c) {
			bool more;
			try {
				more = c.routine.MoveNext();
			} catch (Exception e) {
				Debug.LogException(e);
				more = false;
			}
			if (!more || c.done) {
				c.done = true;
				return;
			}
			object y = c.routine.Current;
			// Any yield other than a Coroutine or WaitForSeconds resumes on the next frame. So
			// WaitForEndOfFrame waits a whole frame here, where Unity resumes it at the end of the
			// same frame.
			c.readyFrame = Time.frameCount + 1;
			c.resumeTime = double.MinValue;
			c.waitFor = y as Coroutine;
			if (y is WaitForSeconds w) c.resumeTime = Time.timeD + w.seconds;
		}

		internal static void StopCoroutines (MonoBehaviour owner, string methodName) {
			foreach (Coroutine c in coroutines)
				if (c.owner == (object)owner && (methodName == null || c.methodName == methodName)) c.done = true;
		}
	}

	class Messages {
		static Dictionary<Type, Messages> byType = new Dictionary<Type, Messages>();
		static Dictionary<(Type, string, int), MethodInfo> found = new Dictionary<(Type, string, int), MethodInfo>();

		internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;

		internal static Messages For (Type t) {
			if (!byType.TryGetValue(t, out Messages m)) {
				m = new Messages {
					Awake = Find(t, "Awake", 0), OnEnable = Find(t, "OnEnable", 0), Start = Find(t, "Start", 0),
					Update = Find(t, "Update", 0), LateUpdate = Find(t, "LateUpdate", 0),
					OnDisable = Find(t, "OnDisable", 0), OnDestroy = Find(t, "OnDestroy", 0)
				};
				byType[t] = m;
			}
			return m;
		}

		internal static MethodInfo Find (Type type, string name, int parameterCount) {
			var key = (type, name, parameterCount);
			if (found.TryGetValue(key, out MethodInfo result)) return result;
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type t = type; result == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(flags))
					if (m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition) { result = m; break; }
			found[key] = result;
			return result;
		}
	}
}
