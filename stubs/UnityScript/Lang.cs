// Stand-in for the engine's script runtime (UnityScript.Lang, not served by any registry): the
// dynamic Array that the scripts use.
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

		/// <summary>
		/// Read-only in this stub, unlike UnityScript's Array, whose length can also be set to
		/// resize it.
		/// </summary>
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
}
