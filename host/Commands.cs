// The command interpreter: one command a line, driving the frame loop and the scene's components.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Rewired;
using UnityEngine;

namespace Host {

	/// <summary>
	/// Interprets one text command at a time against the scene by reflection: a path such as
	/// TeamManager.teams.0.score starts at the scene's component of the first word's type and walks
	/// fields, properties and list indexes, while Parse turns words into typed values and Format
	/// turns values back into text.
	/// </summary>
	public static class Commands {
		/// <summary>
		/// One frame step: Wait runs whole frames of this length, and Game.Start takes one such
		/// step before the first command.
		/// </summary>
		public const float FrameTime = 1f / 60f;

		/// <summary>
		/// Invariant culture, so "0.5" reads and prints the same on every machine locale.
		/// </summary>
		static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
		/// <summary>
		/// Instance members only, public or not; static fields and properties are never found by
		/// GetMember, SetMember or MemberType.
		/// </summary>
		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>
		/// Show reads each of these through a member named "text", so every type here must have a
		/// "text" field or property holding a string.
		/// </summary>
		static readonly Type[] TextTypes = { typeof (TMPro.TextMeshProUGUI), typeof (TMPro.TextMeshPro), typeof (UnityEngine.UI.Text), typeof (TextMesh) };

		// Runs the script; 0 when it ran to its end or a scene load was asked, 1 when a command failed.
		public static int Run (TextReader input, TextWriter output) {
			// A failure sets 1 but does not stop the loop, so the lines after a failing one still
			// run.
			int result = 0;
			string line;
			while ((line = input.ReadLine ()) != null) {
				line = line.Trim ();
				if (line.Length == 0 || line.StartsWith ("#")) {
					continue;
				}
				try {
					Execute (line, output);
				} catch (Exception e) {
					// Call's m.Invoke wraps the method's own exception; unwrapping it makes the
					// printed name and message the method's.
					if (e is TargetInvocationException && e.InnerException != null) {
						e = e.InnerException;
					}
					// One short line goes to the command output and the full stack trace to
					// standard error.
					output.WriteLine ("error: " + line + ": " + e.GetType ().Name + ": " + e.Message);
					Console.Error.WriteLine (e);
					result = 1;
				}
				// Checked after every line, so once a scene load is asked the remaining input is
				// left unread.
				if (Engine.RequestedScene != null) {
					output.WriteLine ("scene requested: " + Engine.RequestedScene);
					return 0;
				}
			}
			return result;
		}

		public static int Run (string script, TextWriter output) {
			return Run (new StringReader (script), output);
		}

		public static void Execute (string line, TextWriter output) {
			List<string> words = Split (line);
			// Rewired player 0 is fetched on each line; press, release and axis act on it by
			// action name, and a pressed button stays held until a release line.
			Player player = ReInput.players.GetPlayer (0);
			// A line with too few words throws ArgumentOutOfRangeException here or below, which
			// Run reports like any other failure.
			switch (words[0]) {
			case "wait":
				Wait (float.Parse (words[1], Inv));
				break;
			case "press":
				player.SetButton (words[1], true);
				break;
			case "release":
				player.SetButton (words[1], false);
				break;
			case "axis":
				player.SetAxis (words[1], float.Parse (words[2], Inv));
				break;
			case "call":
				Call (words[1], words.Skip (2).ToList (), output);
				break;
			case "set":
				// The value: the remaining words, joined by one space ("quotes" keep spaces as typed).
				Set (words[1], string.Join (" ", words.Skip (2)));
				break;
			case "get":
				output.WriteLine (words[1] + " = " + Format (Get (words[1])));
				break;
			case "show":
				Show (output);
				break;
			default:
				throw new ArgumentException ("unknown command (wait, press, release, axis, call, set, get, show)");
			}
		}

		// Runs frames of 1/60 s until the time has passed or a scene load is asked.
		public static void Wait (float seconds) {
			// Rounded to whole frames: 0.5 s gives 30 frames, 0.01 s gives round(0.6) = 1 frame,
			// and 0.005 s gives round(0.3) = 0, so nothing runs.
			int frames = (int)Math.Round (seconds / FrameTime);
			// Tested before every frame, so a scene load asked mid-wait ends the wait early.
			for (int i = 0; i < frames && Engine.RequestedScene == null; i++) {
				Engine.Step (FrameTime);
			}
		}

		public static void Show (TextWriter output) {
			foreach (GameObject go in Engine.AllObjects) {
				// Destroyed, inactive and faded-out objects are skipped, so only text that would
				// be on screen is listed.
				if (go == null || !go.activeInHierarchy || FadedOut (go.transform)) {
					continue;
				}
				foreach (Type t in TextTypes) {
					// One object may carry several of the text types; each one with text gets its
					// own line.
					Component c = GetComponent (go, t);
					if (c == null) {
						continue;
					}
					string text = (string)GetMember (c, "text");
					if (!string.IsNullOrEmpty (text)) {
						Transform parent = go.transform.parent;
						// Line breaks become " / " so one text stays on one output line; the
						// parent's name is prefixed to tell apart objects with the same name.
						output.WriteLine ((parent != null ? parent.name + "/" : "") + go.name + ": " + text.Replace ("\r", "").Replace ("\n", " / "));
					}
				}
			}
			// Each summary below is printed only when its component is found in the scene.
			GameStateManager gsm = UnityEngine.Object.FindObjectOfType<GameStateManager> ();
			TeamManager tm = UnityEngine.Object.FindObjectOfType<TeamManager> ();
			TheTimer timer = UnityEngine.Object.FindObjectOfType<TheTimer> ();
			if (gsm != null) {
				output.WriteLine ("state: " + gsm.currentGameState);
				output.WriteLine ("half: " + gsm.halfState);
			}
			if (tm != null && tm.teams.Count == 2) {
				Team a = tm.teams[0], b = tm.teams[1];
				output.WriteLine ("score: " + a.ourTeamProfile.TinyTeamName + " " + a.score + " - " + b.score + " " + b.ourTeamProfile.TinyTeamName);
				output.WriteLine ("players: " + a.players.Count + " - " + b.players.Count);
			}
			if (timer != null) {
				// Read through Members, so a non-public seconds field is read as well; minutes 3
				// and seconds 7 print as "03:07".
				float seconds = (float)typeof (TheTimer).GetField ("seconds", Members).GetValue (timer);
				output.WriteLine ("timer: " + timer.minutes.ToString ("00", Inv) + ":" + seconds.ToString ("00", Inv));
			}
		}

		// Under a CanvasGroup at alpha 0, a text is not on the screen.
		static bool FadedOut (Transform t) {
			// Starts at the object itself and walks up to the root; only an alpha of exactly 0
			// hides, so a half-faded group still counts as shown.
			for (; t != null; t = t.parent) {
				CanvasGroup group = t.GetComponent<CanvasGroup> ();
				if (group != null && group.alpha == 0f) {
					return true;
				}
			}
			return false;
		}

		public static void Call (string target, List<string> args, TextWriter output) {
			// Type.Method, or Type.field[.field].Method for a part the component holds (one of several cyclers).
			int dot = target.LastIndexOf ('.');
			if (dot < 0) {
				throw new ArgumentException ("call Type[.field].Method [args]");
			}
			object c = Get (target.Substring (0, dot));
			Type type = c.GetType ();
			string name = target.Substring (dot + 1);
			// Only public instance methods are tried, in reflection order; the first overload
			// whose parameters can all be read from the words is the one called.
			foreach (MethodInfo m in type.GetMethods (BindingFlags.Instance | BindingFlags.Public).Where (m => m.Name == name)) {
				ParameterInfo[] ps = m.GetParameters ();
				// Skipped when more words are given than parameters, or when a parameter past the
				// given words has no default.
				if (args.Count > ps.Length || ps.Skip (args.Count).Any (p => !p.IsOptional)) {
					continue;
				}
				object[] values = new object[ps.Length];
				bool ok = true;
				for (int i = 0; i < ps.Length; i++) {
					if (i >= args.Count) {
						values[i] = ps[i].DefaultValue;
						continue;
					}
					try {
						values[i] = Parse (args[i], ps[i].ParameterType);
					} catch (Exception) {
						ok = false;
						break;
					}
				}
				if (!ok) {
					continue;
				}
				object result = m.Invoke (c, values);
				// Results of non-void methods are printed through Format; void calls print
				// nothing.
				if (m.ReturnType != typeof (void)) {
					output.WriteLine (target + " = " + Format (result));
				}
				return;
			}
			throw new ArgumentException ("no public method " + name + " on " + type.Name + " that takes " + args.Count + " argument(s) as given");
		}

		public static object Get (string path) {
			// A path of one word returns the component itself; each further word is one member
			// step, so "TeamManager.teams.0" yields the first element of the teams list.
			string[] parts = path.Split ('.');
			object current = FindComponent (FindType (parts[0]));
			for (int i = 1; i < parts.Length; i++) {
				current = GetMember (current, parts[i]);
			}
			return current;
		}

		public static void Set (string path, string value) {
			string[] parts = path.Split ('.');
			// At least one member is needed after the type, since a component itself cannot be
			// replaced.
			if (parts.Length < 2) {
				throw new ArgumentException ("set Type.field[.field] VALUE");
			}
			SetPath (FindComponent (FindType (parts[0])), parts, 1, value);
		}

		/// <summary>
		/// Recurses down the path, sets the last member, then on the way back writes each
		/// value-type step into its parent, because GetMember hands back a boxed copy; for a
		/// Vector3 field, setting ".x" changes the copy and the write-back puts it into the field,
		/// while reference-type steps are already changed in place.
		/// </summary>
		static object SetPath (object target, string[] parts, int i, string value) {
			if (i == parts.Length - 1) {
				SetMember (target, parts[i], value);
				return target;
			}
			object child = SetPath (GetMember (target, parts[i]), parts, i + 1, value);
			if (child != null && child.GetType ().IsValueType) {
				SetMemberValue (target, parts[i], child);
			}
			return target;
		}

		/// <summary>
		/// Lookup order: a numeric name on a list is an index (out of range throws from the list),
		/// then a field anywhere up the base types, then a property.
		/// </summary>
		static object GetMember (object target, string name) {
			if (target == null) {
				throw new NullReferenceException ("null before ." + name);
			}
			int index;
			if (target is IList list && int.TryParse (name, out index)) {
				return list[index];
			}
			FieldInfo f = FindField (target.GetType (), name);
			if (f != null) {
				return f.GetValue (target);
			}
			PropertyInfo p = target.GetType ().GetProperty (name, Members);
			if (p != null) {
				return p.GetValue (target);
			}
			throw new MissingMemberException (target.GetType ().Name, name);
		}

		static void SetMember (object target, string name, string value) {
			int index;
			if (target is IList list && int.TryParse (name, out index)) {
				// The element type comes from the array or from the first generic argument, so a
				// List<int> element is parsed as an int.
				Type elem = target.GetType ().IsArray ? target.GetType ().GetElementType () : target.GetType ().GetGenericArguments ()[0];
				list[index] = Parse (value, elem);
				return;
			}
			SetMemberValue (target, name, Parse (value, MemberType (target, name)));
		}

		static Type MemberType (object target, string name) {
			FieldInfo f = FindField (target.GetType (), name);
			if (f != null) {
				return f.FieldType;
			}
			PropertyInfo p = target.GetType ().GetProperty (name, Members);
			if (p != null) {
				return p.PropertyType;
			}
			throw new MissingMemberException (target.GetType ().Name, name);
		}

		static void SetMemberValue (object target, string name, object value) {
			int index;
			if (target is IList list && int.TryParse (name, out index)) {
				list[index] = value;
				return;
			}
			FieldInfo f = FindField (target.GetType (), name);
			if (f != null) {
				f.SetValue (target, value);
				return;
			}
			PropertyInfo p = target.GetType ().GetProperty (name, Members);
			// A property with no setter fails like a missing member.
			if (p == null || !p.CanWrite) {
				throw new MissingMemberException (target.GetType ().Name, name);
			}
			p.SetValue (target, value);
		}

		/// <summary>
		/// Walks the base types one by one with DeclaredOnly because GetField on a derived type
		/// does not return the non-public fields of its bases; the nearest declaration wins on a
		/// name clash.
		/// </summary>
		static FieldInfo FindField (Type t, string name) {
			for (; t != null; t = t.BaseType) {
				FieldInfo f = t.GetField (name, Members | BindingFlags.DeclaredOnly);
				if (f != null) {
					return f;
				}
			}
			return null;
		}

		// A typed word: numbers, bools, enums, "x,y[,z[,w]]" vectors and colours, "null", or the name of a
		// GameObject (passed as itself or as its component of the wanted type).
		public static object Parse (string word, Type type) {
			// A string parameter takes the word unchanged, even the word "null".
			if (type == typeof (string)) {
				return word;
			}
			// "null" means null only for reference types; for an int it falls through and fails to
			// convert.
			if (word == "null" && !type.IsValueType) {
				return null;
			}
			if (type.IsEnum) {
				// Case-insensitive, so "gameplay" reads as GameState.Gameplay.
				return Enum.Parse (type, word, true);
			}
			if (type.IsPrimitive) {
				// Invariant culture: "1.5" reads as a float and "1,5" fails.
				return Convert.ChangeType (word, type, Inv);
			}
			if (type == typeof (Vector2) || type == typeof (Vector3) || type == typeof (Color)) {
				// The count of numbers picks the constructor: "1,0,0" as a Color is red with alpha
				// 1, and "0.5,1" as a Vector3 is (0.5, 1, 0); a count with no matching constructor
				// throws.
				object[] numbers = word.Split (',').Select (s => (object)float.Parse (s, Inv)).ToArray ();
				return Activator.CreateInstance (type, numbers);
			}
			// The object is found by exact name, active ones first, then given as itself or as its
			// component of the wanted type.
			if (type == typeof (GameObject) || typeof (Component).IsAssignableFrom (type)) {
				GameObject go = FindGameObject (word);
				if (go == null) {
					throw new ArgumentException ("no GameObject named " + word);
				}
				if (type == typeof (GameObject)) {
					return go;
				}
				Component c = GetComponent (go, type);
				if (c == null) {
					throw new ArgumentException (word + " has no " + type.Name);
				}
				return c;
			}
			throw new ArgumentException ("cannot read a " + type.Name + " from the command line");
		}

		public static string Format (object value) {
			if (value == null) {
				return "null";
			}
			if (value is UnityEngine.Object o) {
				// Unity's overloaded == makes a destroyed object compare equal to null, so it
				// prints "null" rather than a stale name.
				return o == null ? "null" : o.name;
			}
			if (value is IFormattable f) {
				return f.ToString (null, Inv);
			}
			// Strings are excluded because they enumerate as characters; other sequences print
			// element by element, so a list of 1 and 2 prints "[1, 2]".
			if (value is IEnumerable e && !(value is string)) {
				return "[" + string.Join (", ", e.Cast<object> ().Select (Format)) + "]";
			}
			return value.ToString ();
		}

		public static Type FindType (string name) {
			// The game's assembly (the one holding Mother) is searched before UnityEngine's; the
			// first Component type with that simple name wins, whatever its namespace.
			foreach (Assembly a in new[] { typeof (Mother).Assembly, typeof (GameObject).Assembly }) {
				foreach (Type t in a.GetTypes ()) {
					if (t.Name == name && typeof (Component).IsAssignableFrom (t)) {
						return t;
					}
				}
			}
			throw new ArgumentException ("no component type " + name);
		}

		// The scene's component of that type: on an active object first, as FindObjectOfType would.
		public static Component FindComponent (Type type) {
			// Objects are visited in Engine.AllObjects order, so with several active matches the
			// first one in that order is returned.
			Component inactive = null;
			foreach (GameObject go in Engine.AllObjects) {
				Component c = GetComponent (go, type);
				if (c == null) {
					continue;
				}
				if (go.activeInHierarchy) {
					return c;
				}
				if (inactive == null) {
					inactive = c;
				}
			}
			if (inactive == null) {
				throw new ArgumentException ("no " + type.Name + " in the scene");
			}
			return inactive;
		}

		public static GameObject FindGameObject (string name) {
			// Exact, case-sensitive match on the name; null when no object has it, which Parse
			// reports as an error.
			GameObject inactive = null;
			foreach (GameObject go in Engine.AllObjects) {
				if (go.name != name) {
					continue;
				}
				if (go.activeInHierarchy) {
					return go;
				}
				if (inactive == null) {
					inactive = go;
				}
			}
			return inactive;
		}

		/// <summary>
		/// The parameterless generic GetComponent&lt;T&gt;() of GameObject.
		/// </summary>
		static readonly MethodInfo GetComponentT = typeof (GameObject).GetMethods ().First (m => m.Name == "GetComponent" && m.IsGenericMethodDefinition && m.GetParameters ().Length == 0);
		/// <summary>
		/// Constructed GetComponent&lt;T&gt; methods, built once per component type and then
		/// reused.
		/// </summary>
		static readonly Dictionary<Type, MethodInfo> getComponentOf = new Dictionary<Type, MethodInfo> ();

		public static Component GetComponent (GameObject go, Type type) {
			MethodInfo m;
			if (!getComponentOf.TryGetValue (type, out m)) {
				m = GetComponentT.MakeGenericMethod (type);
				getComponentOf[type] = m;
			}
			Component c = (Component)m.Invoke (go, null);
			// The cast keeps Unity's overloaded ==, so a component that only compares equal to
			// null comes back as a real null reference.
			return c == null ? null : c;
		}

		/// <summary>
		/// Splits on whitespace; a word that starts with a quote runs to the next quote, keeps
		/// spaces and drops the quotes, so `set T.f "a  b"` gives set, T.f and "a  b", and an
		/// unmatched quote runs to the end of the line.
		/// </summary>
		static List<string> Split (string line) {
			List<string> words = new List<string> ();
			int i = 0;
			while (i < line.Length) {
				if (char.IsWhiteSpace (line[i])) {
					i++;
					continue;
				}
				// A quote is special only at the start of a word, so ab"c stays one word.
				if (line[i] == '"') {
					int end = line.IndexOf ('"', i + 1);
					if (end < 0) {
						end = line.Length;
					}
					words.Add (line.Substring (i + 1, end - i - 1));
					// Skips the closing quote; the next character starts a new word even without a
					// space, so "a"b gives a and b.
					i = end + 1;
					continue;
				}
				int start = i;
				while (i < line.Length && !char.IsWhiteSpace (line[i])) {
					i++;
				}
				words.Add (line.Substring (start, i - start));
			}
			return words;
		}
	}
}
