// Stand-in for Easy Save 2 (ES2): one JSON file per name under Application.persistentDataPath, holding tag -> value.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

public static class ES2 {
	public static bool Exists (string path) {
		SplitPath(path, out string file, out string tag);
		if (!File.Exists(FullPath(file))) return false;
		return tag == null || ReadFile(file).ContainsKey(tag);
	}

	public static T Load<T> (string path) {
		SplitPath(path, out string file, out string tag);
		return (T)FromNode(GetTag(ReadFile(file), tag, file), typeof(T));
	}

	public static void Save<T> (T value, string path) {
		SplitPath(path, out string file, out string tag);
		WriteTags(file, new Dictionary<string, JsonNode> { [tag] = ToNode(value, typeof(T)) });
	}

	static void SplitPath (string path, out string file, out string tag) {
		int q = path.IndexOf("?tag=", StringComparison.Ordinal);
		file = q < 0 ? path : path.Substring(0, q);
		tag = q < 0 ? null : path.Substring(q + 5);
	}

	static string FullPath (string file) {
		return Path.Combine(UnityEngine.Application.persistentDataPath, file);
	}

	internal static JsonObject ReadFile (string file) {
		string full = FullPath(file);
		if (!File.Exists(full)) throw new FileNotFoundException("ES2: no save file " + file, full);
		return JsonNode.Parse(File.ReadAllText(full)).AsObject();
	}

	internal static JsonNode GetTag (JsonObject data, string tag, string file) {
		if (tag == null || !data.TryGetPropertyValue(tag, out JsonNode node)) throw new KeyNotFoundException("ES2: no tag '" + tag + "' in " + file);
		return node;
	}

	internal static void WriteTags (string file, Dictionary<string, JsonNode> tags) {
		string full = FullPath(file);
		JsonObject data = File.Exists(full) ? ReadFile(file) : new JsonObject();
		foreach (KeyValuePair<string, JsonNode> pair in tags) data[pair.Key] = pair.Value;
		Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(full)));
		// Writes indented JSON text, with NaN and infinities as named literals, where Easy Save 2
		// writes its own binary format.
		File.WriteAllText(full, data.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
	}

	static readonly JsonSerializerOptions numbers = new JsonSerializerOptions { NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals };

	static bool IsPlain (Type t) {
		return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal);
	}

	static bool IsList (Type t) {
		return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
	}

	// Lists element by element; other classes and structs (Color, Vector3, TeamProfile) by their public instance fields,
	// leaving out the engine's own base-class fields and references to engine objects.
	static IEnumerable<FieldInfo> SavedFields (Type t) {
		foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.DeclaringType.Namespace == "UnityEngine" && typeof(UnityEngine.Object).IsAssignableFrom(f.DeclaringType)) continue;
			if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType)) continue;
			yield return f;
		}
	}

	internal static JsonNode ToNode (object value, Type t) {
		if (value == null) return null;
		if (IsPlain(t)) return JsonSerializer.SerializeToNode(value, t, numbers);
		if (IsList(t)) {
			JsonArray array = new JsonArray();
			Type element = t.GetGenericArguments()[0];
			foreach (object item in (IList)value) array.Add(ToNode(item, element));
			return array;
		}
		JsonObject obj = new JsonObject();
		foreach (FieldInfo f in SavedFields(t)) obj[f.Name] = ToNode(f.GetValue(value), f.FieldType);
		return obj;
	}

	internal static object FromNode (JsonNode node, Type t) {
		if (node == null) return t.IsValueType ? Activator.CreateInstance(t) : null;
		if (IsPlain(t)) return node.Deserialize(t, numbers);
		if (IsList(t)) {
			IList list = (IList)Activator.CreateInstance(t);
			Type element = t.GetGenericArguments()[0];
			foreach (JsonNode item in node.AsArray()) list.Add(FromNode(item, element));
			return list;
		}
		object obj = Activator.CreateInstance(t);
		JsonObject fields = node.AsObject();
		foreach (FieldInfo f in SavedFields(t)) {
			if (fields.TryGetPropertyValue(f.Name, out JsonNode v)) f.SetValue(obj, FromNode(v, f.FieldType));
		}
		return obj;
	}
}

public class ES2Writer : IDisposable {
	readonly string file;
	readonly Dictionary<string, JsonNode> tags = new Dictionary<string, JsonNode>();

	ES2Writer (string file) {
		this.file = file;
	}

	public static ES2Writer Create (string file) {
		return new ES2Writer(file);
	}

	public void Write<T> (T value, string tag) {
		tags[tag] = ES2.ToNode(value, typeof(T));
	}

	public void Save () {
		ES2.WriteTags(file, tags);
		tags.Clear();
	}

	/// <summary>
	/// Empty here, and tags never passed to Save are just dropped; Easy Save 2's writer releases
	/// its open stream in Dispose.
	/// </summary>
	public void Dispose () { }
}

public class ES2Reader : IDisposable {
	readonly string file;
	readonly JsonObject data;

	ES2Reader (string file) {
		this.file = file;
		data = ES2.ReadFile(file);
	}

	public static ES2Reader Create (string file) {
		return new ES2Reader(file);
	}

	public T Read<T> (string tag) {
		return (T)ES2.FromNode(ES2.GetTag(data, tag, file), typeof(T));
	}

	public List<T> ReadList<T> (string tag) {
		return Read<List<T>>(tag);
	}

	/// <summary>
	/// Empty here, because the constructor already read the whole file; Easy Save 2's reader closes
	/// its open stream in Dispose.
	/// </summary>
	public void Dispose () { }
}
