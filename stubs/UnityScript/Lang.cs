// Stand-in for the engine's script runtime (UnityScript.Lang and Boo.Lang, not served by any
// registry): the dynamic Array and the helpers that compiled scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();

		public Array() {}

		public static implicit operator Array(System.Array builtin)
		{
			Array array = new Array();
			foreach (object item in builtin)
				array.Add(item);
			return array;
		}

		public int length { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Add(object item) { items.Add(item); }
		public void Clear() { items.Clear(); }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

		public System.Array ToBuiltin(Type type)
		{
			System.Array builtin = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
				builtin.SetValue(items[i], i);
			return builtin;
		}
	}

	public static class Extensions
	{
		public static int get_length(System.Array array) { return array.Length; }
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object collection) { return ((IEnumerable)collection).GetEnumerator(); }
		// Writes a changed value type back into the collection; the items here are references.
		public static void Update(IEnumerator enumerator, object item) {}
	}
}

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		public static bool EqualityOperator(object lhs, object rhs)
		{
			return lhs == null ? rhs == null || rhs.Equals(lhs) : lhs.Equals(rhs);
		}
	}
}
