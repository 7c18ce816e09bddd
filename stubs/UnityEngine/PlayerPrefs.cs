// Stand-in for the Unity engine: PlayerPrefs kept in a JSON file in the data folder, written on every change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
	public sealed class PlayerPrefs {
		// Values are stored with a type mark: "i:", "f:" or "s:".
		static Dictionary<string, string> prefs;

		static string FilePath { get { return Path.Combine(EngineHost.DataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, string>();
					if (File.Exists(FilePath)) {
						try {
							prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? prefs;
						} catch (JsonException) { }
					}
				}
				return prefs;
			}
		}

		internal static void Forget() { prefs = null; }

		static string Get(string key, char kind) {
			string v;
			return Prefs.TryGetValue(key, out v) && v.Length >= 2 && v[0] == kind ? v.Substring(2) : null;
		}
		/// <summary>
		/// Each set writes the whole file straight away, unlike Unity, which keeps changes in
		/// memory until Save is called or the application quits.
		/// </summary>
		static void Set(string key, char kind, string value) {
			Prefs[key] = kind + ":" + value;
			Save();
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		/// <summary>
		/// Deleting also saves at once here, where Unity waits for Save or for the application to
		/// quit.
		/// </summary>
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }
		public static void DeleteAll() { Prefs.Clear(); Save(); }

		public static void SetString(string key, string value) { Set(key, 's', value ?? ""); }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString(CultureInfo.InvariantCulture)); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture)); }

		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) {
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) {
			string v = Get(key, 'f');
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void Save() {
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(FilePath, JsonSerializer.Serialize(Prefs, new JsonSerializerOptions { WriteIndented = true }));
		}
	}
}
