// Stand-in for UnityEngine.Object: names, instance ids, Unity's null for destroyed objects, Destroy and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId = 1;
		readonly int id = nextId++;
		internal bool destroyed;

		public virtual string name { get; set; }

		public int GetInstanceID() { return id; }

		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && !this; }

		public override int GetHashCode() { return id; }

		/// <summary>A destroyed object compares equal to null, as in Unity.</summary>
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			if (aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }

		/// <summary>Destroys a GameObject (with its children) or a component at the end of the frame.</summary>
		public static void Destroy(Object obj) { Engine.ScheduleDestroy(obj, 0); }



		public static Object Instantiate(Object original) { return Instantiate(original, null); }

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			Object copy = Instantiate(original, null, false);
			Transform t = copy is GameObject g ? g.transform : ((Component)copy).transform;
			t.position = position;
			t.rotation = rotation;
			Engine.Activate(t.gameObject);
			return copy;
		}


		public static Object Instantiate(Object original, Transform parent) { return Instantiate(original, parent, true); }

		/// <summary>Copies a GameObject's whole tree (or a component's object) into the scene, copying the fields
		/// Unity serializes (public or [SerializeField]), with references inside the tree pointed at the copies.</summary>
		static Object Instantiate(Object original, Transform parent, bool activate)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			// Objects that are neither GameObjects nor components, such as a Material or Mesh,
			// come back as the same instance rather than a copy, unlike Unity, which clones any
			// Object.
			if (!(original is GameObject) && !(original is Component)) return original;
			GameObject source = original is GameObject og ? og : ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(source, map);
			copy.name = source.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
			if (parent != null) copy.transform.SetParent(parent, false);
			if (activate) Engine.Activate(copy);
			return original is GameObject ? copy : map[original];
		}

		static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
		{
			var go = new GameObject(source.name, false);
			map[source] = go;
			map[source.transform] = go.transform;
			go.tag = source.tag;
			go.layer = source.layer;
			go.activeSelf = source.activeSelf;
			Transform st = source.transform, t = go.transform;
			t.localPosition = st.localPosition;
			t.localRotation = st.localRotation;
			t.localScale = st.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component nc = go.AddComponentUnawake(c.GetType());
				map[c] = nc;
			}
			for (int i = 0; i < st.childCount; i++)
			{
				GameObject child = CopyTree(st.GetChild(i).gameObject, map);
				child.transform.SetParent(t, false);
			}
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			for (Type type = from.GetType(); type != null && type != typeof(Component); type = type.BaseType)
			{
				foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
					if (!Serialized(f.FieldType)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		/// <summary>The types Unity serializes: primitives, strings, enums, structs, its objects, [Serializable]
		/// classes, and arrays or Lists of these; other fields keep the value the new component starts with.</summary>
		static bool Serialized(Type t)
		{
			if (t.IsArray) return Serialized(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serialized(t.GetGenericArguments()[0]);
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || typeof(IEnumerable).IsAssignableFrom(t)) return false;
			return t.IsValueType || t.IsSerializable;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object copy) ? copy : o;
			if (value is Array array)
			{
				Array a = (Array)array.Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(CopyValue(a.GetValue(i), map), i);
				return a;
			}
			if (value is IList list && value.GetType().IsGenericType)
			{
				IList l = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) l.Add(CopyValue(item, map));
				return l;
			}
			// A field holding a [Serializable] class, or a list or array element of one, is shared
			// by reference between the original and the clone here, whereas Unity serializes such
			// values inline and gives the clone its own instance.
			return value;
		}
	}

	/// <summary>Marks a private field that Instantiate copies.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
}
