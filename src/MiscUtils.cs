/*
 * Static helpers for array copying, string-to-vector parsing, bounds tests, renderer and file
 * utilities, and a deep DontDestroyOnLoad walk. DontDestroyObjectDeeply and DontDestroyArrayDeeply
 * recurse into each other. Marking one Unity object this way also marks the contents of its array
 * fields, its fields tagged with OwnedAttribute and, for a GameObject, every component on it.
 */
using System.Reflection;
using UnityEngine;
using UnityScript.Lang;  // for Array

public class MiscUtils : MonoBehaviour {
    public static void Assert(bool condition, string message)  {
        if (!condition) {
            Debug.Log("Assert failed: " + message);
            // Calling a method on the null reference raises NullReferenceException, which stops
            // the caller after the message is logged.
            Object o = null;
            o.GetType();
        }
    }

    public static object[] BuiltinArrayAdd(object[] array, object obj) {
		// Copies into a new array one element longer and leaves the input as it is; [a, b] plus c
		// gives [a, b, c].
		object[] narray = new object[array.Length + 1];
		for (int i=0; i < array.Length; i++)
			narray[i] = array[i];
		narray[narray.Length-1] = obj;
		return narray;
    }
   
	public static object[] BuiltinArrayRemoveAt(object[] array, int removeIndex) {
		// Requires a non-empty array and removeIndex within it; removing index 1 from [a, b, c]
		// gives [a, c].
		object[] narray = new object[array.Length-1];
		int i=0;
		for (int j=0; j < array.Length; j++) {
			if (j != removeIndex) {
				narray[i] = array[j];
				i++;
			}
		}		
		return narray;
	}
	
	public static bool ArrayFind(Array array, object obj) {		
		for (int i=0; i < array.length; i++) {
			if (object.Equals(array[i], obj))
				return true;
		}
		return false;
	}

   public static int CountChars(string str, string ch) {
        int count = 0;
        for (int i=0; i < str.Length; i++) {
            // Only the first character of ch is compared, so ch must be non-empty; counting "," in
            // "a,b,c" gives 2.
            if (str[i] == ch[0])
                count++;
        }
        return count;
    }
	
	public static void DumpRaycastHits(RaycastHit[] hits) {
		Log.Debug(Dev.Picking, "hits.length="+hits.Length);			
		foreach (RaycastHit hit in hits) {
			Log.Debug(Dev.Picking, "   hit.transform.gameObject.name="+hit.transform.gameObject.name);
		}
	}

    public static Vector2 ParseVector2(string str) {
        Vector2 v = new Vector2(0,0);
        // Splits on spaces, then strips parentheses and commas, so "(1.5, 2.0)" yields 1.5 and
        // 2.0. Missing components stay 0, extra ones are ignored, and an empty token makes
        // float.Parse throw.
        string[] ar = str.Split(' ');
        for (int i=0; i < ar.Length; i++) {
            ar[i] = ar[i].Replace("(", string.Empty);
            ar[i] = ar[i].Replace(")", string.Empty);
            ar[i] = ar[i].Replace(",", string.Empty);
            if (i==0)
                v.x = float.Parse(ar[i]);
            else if (i==1)
                v.y = float.Parse(ar[i]);
        }
        return v;
    }

    public static Vector3 ParseVector3(string str) {
        Vector3 v = new Vector3(0,0,0);
        string[] ar = str.Split(' ');
        for (int i=0; i < ar.Length; i++) {
            ar[i] = ar[i].Replace("(", string.Empty);
            ar[i] = ar[i].Replace(")", string.Empty);
            ar[i] = ar[i].Replace(",", string.Empty);
            if (i==0)
                v.x = float.Parse(ar[i]);
            else if (i==1)
                v.y = float.Parse(ar[i]);
            else if (i==2)
                v.z = float.Parse(ar[i]);
        }
        return v;
    }

    public static Quaternion ParseQuaternion(string str) {
        Quaternion v = Quaternion.identity;
        // Splits on commas instead, leaving leading spaces that float.Parse accepts; components
        // not present keep the identity values, w 1 and the rest 0.
        string[] ar = str.Split(',');
        for (int i=0; i < ar.Length; i++) {
            ar[i] = ar[i].Replace("(", string.Empty);
            ar[i] = ar[i].Replace(")", string.Empty);
            if (i==0)
                v.x = float.Parse(ar[i]);
            else if (i==1)
                v.y = float.Parse(ar[i]);
            else if (i==2)
                v.z = float.Parse(ar[i]);
			else if (i==3)
				v.w = float.Parse(ar[i]);
        }
        return v;
    } 

	public static void DontDestroyObjectDeeply(object obj) {		
		// Only Unity objects are walked; null and any other object return here.
		if (!(obj as Object))
			return;
		if (obj != null) {
			DontDestroyOnLoad((Object)obj);
			FieldInfo[] fields = obj.GetType().GetFields();
			for (int i = 0; i < fields.Length; ++i) {
				FieldInfo field = fields[i];
				if (field != null) {
					object value = field.GetValue(obj);
					object[] attributes = field.GetCustomAttributes(true);
					bool owned = false;
					foreach (object attr in attributes)
					if ((attr as OwnedAttribute)!=null)
						owned = true;
					// Array fields are walked whether or not they are Owned; arrays of value types
					// do not convert to object[], so they arrive as null and are skipped.
					if (field.FieldType.IsArray) {
						var array = value as object[];
						DontDestroyArrayDeeply(array);
					} else if (owned) {
						DontDestroyObjectDeeply(value);
					}
				}
			}
			// Nothing records visited objects, so Owned fields must not form a reference cycle.
			var go = obj as GameObject;
			if (go != null) {
				Component[] components = go.GetComponents(typeof(Component));
				for (int j = 0; j < components.Length; ++j) {
					DontDestroyObjectDeeply(components[j]);
				}
			}
		}
	}
	
	public static void DontDestroyArrayDeeply(object[] array) {
		if (array == null)
			return;
		for (int i = 0; i < array.Length; ++i) {
			DontDestroyObjectDeeply(array[i]);
		}
	}
	
	public static void SetMaterialColor(GameObject obj, Color color) {
        // Only direct children are colored, not obj itself or deeper descendants.
        foreach(Transform sceneTransform in obj.transform) {
			Renderer transformRenderer = (Renderer)sceneTransform.GetComponent(typeof(MeshRenderer));			
            if (transformRenderer != null)
                transformRenderer.material.color = color;
        }
	}
	
	public static void WriteAllBytes (string path, byte[] bytes) {
		var fileStream = new System.IO.FileStream(path, System.IO.FileMode.CreateNew);
		var writer = new System.IO.BinaryWriter(fileStream);						
		writer.Write(bytes);	
		writer.Close();
		fileStream.Close();
	}
	
	public static void DestroyComponentsInChildren (GameObject go, System.Type type /* Behaviour */) {
		Component[] components = go.GetComponentsInChildren(type, true);		
		foreach (var component in components) {
			Object.Destroy(component);
		}		
	}
	
	public static bool IntersectBounds(Bounds lhs, Bounds rhs) {
		// Boxes overlap when the center distance on every axis is at most the summed extents, and
		// touching counts; centers 0 and 3 with extents 1 and 2 overlap because 3 <= 3.
		Vector3 md = rhs.center - lhs.center;
		return (
			Mathf.Abs(md.x) <= (lhs.extents.x + rhs.extents.x) &&
			Mathf.Abs(md.y) <= (lhs.extents.y + rhs.extents.y) &&
			Mathf.Abs(md.z) <= (lhs.extents.z + rhs.extents.z));
	}
	
	public static bool IntersetBoundsArray(Bounds lhs, Array array) { 
		bool intersects = false;
		for (int i=0; i < array.length; i++) {			
			// Each element must be a boxed Bounds; the loop stops at the first overlap, and an
			// empty array gives false.
			Bounds rhs = (Bounds) array[i];
			if (MiscUtils.IntersectBounds(lhs, rhs)) {
				intersects = true;
				break;			
			}
		}
		return intersects;
	}
}
