// Stand-in for the Unity engine: Resources.Load reading text, ScriptableObject (.asset JSON) and prefab manifest (.prefab JSON) files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine {
	public sealed class Resources {
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		static Dictionary<string, Type> types;
		static int sceneReferences;
		static readonly string[] textExts = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".yaml" };
		static readonly JsonSerializerOptions options = new JsonSerializerOptions {
			IncludeFields = true,
			NumberHandling = JsonNumberHandling.AllowReadingFromString,
			Converters = { new JsonStringEnumConverter() }
		};

		internal static void Forget() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type systemTypeInstance) {
			Type type = systemTypeInstance == typeof(Object) ? null : systemTypeInstance;
			string key = path + "|" + (type == null ? "" : type.FullName);
			Object found;
			if (cache.TryGetValue(key, out found) && !found.destroyed) return found;
			int before = sceneReferences;
			found = Read(path, type);
			// A prefab bound to scene objects is read anew each time, against the scene open then.
			if ((object)found != null && sceneReferences == before) cache[key] = found;
			return found;
		}

		static Object Read(string path, Type type) {
			string file = Path.Combine(EngineHost.ResourcesPath, path);
			string name = Path.GetFileName(path);
			bool wantsObject = type == null || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
			if (wantsObject && File.Exists(file + ".prefab")) {
				GameObject go = LoadPrefab(file + ".prefab", name);
				return type == null || type == typeof(GameObject) ? go : go.GetComponent(type);
			}
			if ((type == null || typeof(ScriptableObject).IsAssignableFrom(type)) && File.Exists(file + ".asset")) {
				Object so = LoadAsset(file + ".asset", name);
				return type == null || type.IsInstanceOfType(so) ? so : null;
			}
			if (type == null || type == typeof(TextAsset)) {
				foreach (string ext in textExts) {
					if (!File.Exists(file + ext)) continue;
					TextAsset t = new TextAsset();
					t.name = name;
					t.data = File.ReadAllBytes(file + ext);
					t.content = File.ReadAllText(file + ext);
					return t;
				}
			}
			// Missing: a blank placeholder of the kind asked for (or guessed from the folder), null for data.
			if (type == null) {
				if (path.StartsWith("Data/") || path.StartsWith("Data\\")) return null;
				if (path.StartsWith("Audio/") || path.StartsWith("Sound")) type = typeof(AudioClip);
				else if (path.StartsWith("Material")) type = typeof(Material);
				else type = typeof(GameObject);
			}
			// Unity's Load returns null for every path it cannot find; this stub returns null only
			// here and for Data paths, and otherwise hands back a blank object of the chosen kind.
			if (type == typeof(TextAsset) || typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) {
				GameObject blank = new GameObject(name, true);
				if (type == typeof(GameObject)) return blank;
				return type == typeof(Transform) ? blank.trans : EngineHost.Attach(blank, type, true, false);
			}
			Object o = (Object)Activator.CreateInstance(type, true);
			o.name = name;
			return o;
		}

		/// <summary>
		/// Only objects of the open scene and objects held in this cache are found, while Unity
		/// returns every loaded object of the type, assets and hidden objects included.
		/// </summary>
		public static Object[] FindObjectsOfTypeAll(Type type) {
			List<Object> res = new List<Object>(Object.Find(type, true, false));
			foreach (Object o in cache.Values) {
				if (o.destroyed) continue;
				if (type.IsInstanceOfType(o) && !res.Contains(o)) res.Add(o);
				GameObject go = o as GameObject;
				if (go != null && typeof(Component).IsAssignableFrom(type)) {
					foreach (Component c in go.GetComponentsInChildren<Component>(true)) if (type.IsInstanceOfType(c)) res.Add(c);
				}
			}
			return res.ToArray();
		}

		/// <summary>
		/// Does nothing here, unlike Unity, which unloads the given asset from memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload) { }
		/// <summary>
		/// The operation is finished at once and frees nothing, while Unity unloads unused assets
		/// over time and reports done later.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() {
			AsyncOperation op = new AsyncOperation();
			op.done = true;
			return op;
		}

		// ---- files ----

		internal static Type FindType(string name) {
			if (types == null) {
				types = new Dictionary<string, Type>();
				foreach (Type t in typeof(Resources).Assembly.GetTypes()) {
					if (!types.ContainsKey(t.FullName)) types[t.FullName] = t;
					if (!types.ContainsKey(t.Name) || t.Namespace == null) types[t.Name] = t;
				}
			}
			Type found;
			return types.TryGetValue(name, out found) ? found : null;
		}

		static Object LoadAsset(string file, string name) {
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
				JsonElement root = doc.RootElement;
				JsonElement typeName;
				Type type = root.TryGetProperty("type", out typeName) ? FindType(typeName.GetString()) : null;
				if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type)) {
					Debug.LogError("Resources: unknown asset type in " + name);
					return null;
				}
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				foreach (JsonProperty p in root.EnumerateObject()) {
					if (p.Name != "type") SetMember(so, p.Name, p.Value, null);
				}
				so.Created();
				return so;
			}
		}

		static GameObject LoadPrefab(string file, string name) {
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file))) {
				List<Component> added = new List<Component>();
				List<KeyValuePair<GameObject, JsonElement>> nodes = new List<KeyValuePair<GameObject, JsonElement>>();
				GameObject root = BuildNode(doc.RootElement, name, null, added, nodes);
				foreach (KeyValuePair<GameObject, JsonElement> n in nodes) {
					JsonElement fields;
					if (!n.Value.TryGetProperty("fields", out fields)) continue;
					foreach (JsonProperty p in fields.EnumerateObject()) {
						int dot = p.Name.LastIndexOf('.');
						Type t = dot > 0 ? FindType(p.Name.Substring(0, dot)) : null;
						Component c = t == null ? null : n.Key.GetComponent(t);
						if (c == null) Debug.LogError("Resources: no component for " + p.Name + " in " + name);
						else SetMember(c, p.Name.Substring(dot + 1), p.Value, root);
					}
				}
				foreach (Component c in added) EngineHost.Wire(c);
				return root;
			}
		}

		static GameObject BuildNode(JsonElement node, string name, GameObject parent, List<Component> added, List<KeyValuePair<GameObject, JsonElement>> nodes) {
			JsonElement e;
			if (node.TryGetProperty("name", out e)) name = e.GetString();
			GameObject go = new GameObject(name, true);
			if (parent != null) go.trans.SetParent(parent.trans, false);
			if (node.TryGetProperty("active", out e)) go.selfActive = e.GetBoolean();
			if (node.TryGetProperty("layer", out e)) go.layer = e.ValueKind == JsonValueKind.String ? LayerMask.NameToLayer(e.GetString()) : e.GetInt32();
			if (node.TryGetProperty("tag", out e)) go.tag = e.GetString();
			if (node.TryGetProperty("position", out e)) go.trans.localPos = JsonSerializer.Deserialize<Vector3>(e.GetRawText(), options);
			if (node.TryGetProperty("scale", out e)) go.trans.localScl = JsonSerializer.Deserialize<Vector3>(e.GetRawText(), options);
			nodes.Add(new KeyValuePair<GameObject, JsonElement>(go, node));
			if (node.TryGetProperty("components", out e)) {
				foreach (JsonElement c in e.EnumerateArray()) {
					Type t = FindType(c.GetString());
					if (t == null || !typeof(Component).IsAssignableFrom(t)) Debug.LogError("Resources: unknown component " + c.GetString() + " in " + name);
					else if (t != typeof(Transform) && go.GetComponent(t) == null) added.Add(EngineHost.Attach(go, t, false, false));
				}
			}
			if (node.TryGetProperty("children", out e)) {
				foreach (JsonElement c in e.EnumerateArray()) BuildNode(c, "GameObject", go, added, nodes);
			}
			return go;
		}

		// Sets a field or property from JSON; a string given for an object reference is a path inside the prefab, a rooted
		// path ("/OutUIMgr") an object of the open scene (as the scene's inspector binds a prefab placed in it), else a resource path.
		static void SetMember(object target, string member, JsonElement value, GameObject root) {
			for (Type t = target.GetType(); t != null; t = t.BaseType) {
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
				FieldInfo f = t.GetField(member, flags);
				PropertyInfo p = f == null ? t.GetProperty(member, flags) : null;
				if (f == null && (p == null || !p.CanWrite)) continue;
				Type type = f != null ? f.FieldType : p.PropertyType;
				try {
					object v = Convert(value, type, root);
					if (f != null) f.SetValue(target, v);
					else p.SetValue(target, v);
				} catch (Exception e) {
					Debug.LogError("Resources: cannot set " + member + ": " + e.Message);
				}
				return;
			}
			Debug.LogError("Resources: no member " + member + " on " + target.GetType().Name);
		}

		static object Convert(JsonElement value, Type type, GameObject root) {
			if (value.ValueKind == JsonValueKind.Null) return null;
			// An asset written in place (e.g. a mesh's vertices and triangles): a new one with the members given.
			if (value.ValueKind == JsonValueKind.Object && typeof(Object).IsAssignableFrom(type) && type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type)) {
				Object asset = (Object)Activator.CreateInstance(type, true);
				foreach (JsonProperty p in value.EnumerateObject()) SetMember(asset, p.Name, p.Value, root);
				return asset;
			}
			if (typeof(Object).IsAssignableFrom(type)) return Reference(value.GetString(), type, root);
			if (type.IsArray && typeof(Object).IsAssignableFrom(type.GetElementType())) {
				Array a = Array.CreateInstance(type.GetElementType(), value.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in value.EnumerateArray()) a.SetValue(Convert(e, type.GetElementType(), root), i++);
				return a;
			}
			return JsonSerializer.Deserialize(value.GetRawText(), type, options);
		}

		static object Reference(string path, Type type, GameObject root) {
			if (path.StartsWith("/")) {
				sceneReferences++;
				GameObject go = GameObject.Find(path);
				return go == null || type == typeof(GameObject) ? go : (object)go.GetComponent(type);
			}
			if (root != null) {
				Transform t = path == "" || path == "." ? root.trans : root.trans.Find(path);
				if (t != null) {
					if (type == typeof(GameObject)) return t.owner;
					if (type.IsInstanceOfType(t)) return t;
					return t.owner.GetComponent(type);
				}
			}
			return Load(path, type);
		}
	}
}
