// Stand-in for the Unity engine: what Object.Instantiate does (copy an object tree and its serialized fields).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

#pragma warning disable SYSLIB0050

namespace UnityEngine {
	static class Cloner {
		static readonly object Skip = new object();

		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation) {
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			Component comp = original as Component;
			GameObject go = comp != null ? comp.owner : original as GameObject;
			if (go == null) return CopyAsset(original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(go, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map)) {
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map, 0);
			}
			copy.name = go.name + "(Clone)";
			if (position.HasValue) copy.trans.localPos = position.Value;
			if (rotation.HasValue) copy.trans.localRot = rotation.Value;
			EngineHost.Register(copy);
			EngineHost.Refresh(copy);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject go, Dictionary<object, object> map) {
			GameObject copy = new GameObject(go.name, true);
			copy.layer = go.layer;
			copy.tag = go.tag;
			copy.selfActive = go.selfActive;
			copy.isStatic = go.isStatic;
			copy.trans.localPos = go.trans.localPos;
			copy.trans.localRot = go.trans.localRot;
			copy.trans.localScl = go.trans.localScl;
			map[go] = copy;
			map[go.trans] = copy.trans;
			foreach (Component c in go.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.owner = copy;
				Behaviour b = c as Behaviour;
				if (b != null) ((Behaviour)n).isEnabled = b.isEnabled;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in go.trans.children) {
				if (child.destroyed) continue;
				GameObject cc = CopyTree(child.owner, map);
				cc.trans.SetParent(copy.trans, false);
			}
			return copy;
		}

		static Object CopyAsset(Object original) {
			Object copy;
			if (original is ScriptableObject) {
				copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), 0);
			} else {
				copy = original.Duplicate();
			}
			copy.name = original.name + "(Clone)";
			if (copy is ScriptableObject) ((ScriptableObject)copy).Created();
			return copy;
		}

		// Engine and plug-in stand-ins keep all their state; the game's own classes copy what the engine serializes.
		static bool IsEngine(Type t) { return t.Namespace == "UnityEngine" || t.IsDefined(typeof(StandIn), false); }

		static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth) {
			for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType) {
				bool all = IsEngine(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (!all && !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))) continue;
					object v = CopyValue(f.GetValue(src), map, all, depth);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		static object CopyValue(object v, Dictionary<object, object> map, bool all, int depth) {
			// Null is copied as null, while Unity's serializer turns a null serialized list, array
			// or plain serializable-class field into an empty or default one.
			if (v == null) return null;
			Object o = v as Object;
			if ((object)o != null) {
				object m;
				return map.TryGetValue(o, out m) ? m : o;
			}
			Type t = v.GetType();
			if (t.IsValueType || v is string) return v;
			if (depth > 7 || v is Delegate || v is Type || v is MemberInfo) return Skip;
			if (t.IsArray) {
				Array a = (Array)v;
				if (a.Rank != 1) return all ? v : Skip;
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) {
					object e = CopyValue(a.GetValue(i), map, all, depth + 1);
					n.SetValue(e == Skip ? null : e, i);
				}
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList src = (IList)v, n = (IList)Activator.CreateInstance(t);
				foreach (object e in src) {
					object c = CopyValue(e, map, all, depth + 1);
					n.Add(c == Skip ? null : c);
				}
				return n;
			}
			if (!all) {
				if ((t.Attributes & TypeAttributes.Serializable) == 0 || t.Namespace != null && t.Namespace.StartsWith("System")) return Skip;
			} else if (v is IDictionary && t.GetConstructor(Type.EmptyTypes) != null) {
				IDictionary src = (IDictionary)v, n = (IDictionary)Activator.CreateInstance(t);
				foreach (DictionaryEntry e in src) {
					object c = CopyValue(e.Value, map, all, depth + 1);
					n[e.Key] = c == Skip ? null : c;
				}
				return n;
			} else if ((t.Attributes & TypeAttributes.Serializable) == 0 || t.Namespace != null && t.Namespace.StartsWith("System")) {
				return v;
			}
			object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
			CopyFields(v, copy, map, depth + 1);
			return copy;
		}
	}
}
