// Stand-in for Unity's Instantiate (UnityEngine): clones a GameObject hierarchy and re-points references into it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	static class Cloner {
		internal static T Clone<T> (T original, Vector3? position, Quaternion? rotation) where T : Object {
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) return (T)original.ShallowCopy();
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject root;
			Engine.suspend++;
			try {
				root = CloneTree(source, null, map);
				foreach (var pair in new List<KeyValuePair<object, object>>(map))
					if (pair.Key is Component c) CopyFields(c, (Component)pair.Value, map);
			} finally {
				Engine.suspend--;
			}
			root.name = source.name + "(Clone)";
			root.transform.localPosition = position ?? source.transform.position;
			root.transform.localRotation = rotation ?? source.transform.rotation;
			if (root.activeSelf) Engine.ActiveChanged(root, true);
			return (T)map[original];
		}

		static GameObject CloneTree (GameObject source, Transform parent, Dictionary<object, object> map) {
			var go = new GameObject(source.name, source.transform.GetType());
			go.layer = source.layer;
			go.activeSelf = source.activeSelf;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null) {
				go.transform.parentTransform = parent;
				parent.children.Add(go.transform);
			}
			foreach (Component c in source.components) {
				if (c is Transform || c.destroyed) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(copy);
				map[c] = copy;
				if (copy is MonoBehaviour mb) Engine.Added(mb);
			}
			foreach (Transform child in source.transform.children) CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		static void CopyFields (object source, object target, Dictionary<object, object> map) {
			if (source is Behaviour b) ((Behaviour)target).enabled = b.enabled;
			// Every instance field is copied, private and [NonSerialized] ones included. Unity's
			// Instantiate carries only serialized fields and leaves the others at their initial
			// values.
			for (Type t = source.GetType(); t != null && !IsBase(t); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					f.SetValue(target, CopyValue(f.GetValue(source), map));
		}

		static bool IsBase (Type t) {
			return t == typeof(MonoBehaviour) || t == typeof(Behaviour) || t == typeof(Transform) || t == typeof(Component) || t == typeof(Object);
		}

		static object CopyValue (object value, Dictionary<object, object> map) {
			if (value == null || value is string) return value;
			if (map.TryGetValue(value, out object mapped)) return mapped;
			Type type = value.GetType();
			if (value is Object || type.IsValueType || value is Delegate) return value;
			if (value is Array array) {
				var copy = (Array)array.Clone();
				if (!type.GetElementType().IsValueType)
					for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
				var list = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			if (Attribute.IsDefined(type, typeof(SerializableAttribute)) && type.Assembly != typeof(object).Assembly) {
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, map);
				return copy;
			}
			// Other references, such as a Dictionary or a class not marked [Serializable], are
			// shared with the original here, where Unity does not copy them into the clone.
			return value;
		}
	}
}
