/*
 * Base ScriptableObject for assets that Timer coroutines notify through OnTick, OnTickInterval and
 * OnTimeExpired. It also supplies static helpers that treat fixed-size arrays as growable lists.
 * Every helper returns a new array rather than resizing the one passed in. The exceptions are
 * BuiltinArrayRemove, which hands back the same instance when the item is absent, and
 * BuiltinArrayFind, which returns an index. The unoverridden callbacks only log a warning.
 */
using System.Collections;
using UnityEngine;

public class ScriptableUtilityObject : ScriptableObject
{

    /// <summary>
    /// Timer.RegisterTick keeps calling this once per frame while it returns false. Returning true
    /// ends that coroutine.
    /// </summary>
    public virtual bool OnTick(float deltaTime)
    {
        Debug.Log("WARNING: Unhandled OnTick.");
        return false;
    }
    public virtual void OnTickInterval(float deltaTime)
    {
        Debug.Log("WARNING: Unhandled OnTickInterval.");
    }
    public virtual IEnumerable OnTimeExpired(string reason)
    {
        Debug.Log("WARNING: Unhandled OnTimeExpired.");
        return null;
    }
    public static ScriptableUtilityObject[] BuiltinArrayAdd(ScriptableUtilityObject[] array, ScriptableUtilityObject @object)
    {
        var newArray = new ScriptableUtilityObject[array.Length + 1];
        for (var i = 0; i < array.Length; i++)
            newArray[i] = array[i];

        newArray[newArray.Length - 1] = @object;
        return newArray;
    }

    /// <summary>
    /// Items are copied across in order, and the new object is placed just before the item at
    /// position index. For example, [A,B] with index 1 gives [A,X,B].
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayInsertAt(ScriptableUtilityObject[] array, ScriptableUtilityObject @object, int index)
    {
        var newArray = new ScriptableUtilityObject[array.Length + 1];
        var j = 0;
        for (var i = 0; i < array.Length; i++)
        {
            if (j == index)
            {
                newArray[j] = @object;
                j++;
            }

            newArray[j] = array[i];
            j++;
        }

        return newArray;
    }

    public static int BuiltinArrayFind(ScriptableUtilityObject[] array, ScriptableUtilityObject @object)
    {
        for (var i = 0; i < array.Length; i++)
            if (array[i] == @object)
                return i;

        return -1;
    }

    public static ScriptableUtilityObject[] BuiltinArrayRemove(ScriptableUtilityObject[] array, ScriptableUtilityObject @object)
    {
        // An empty array fails this check, because the result array would need length -1.
        MiscUtils.Assert(array.Length > 0, "array was empty");
        var newArray = new ScriptableUtilityObject[array.Length - 1];
        var j = 0;
        bool found = false;
        for (var i = 0; i < array.Length; i++)
        {
            if (array[i] != @object)
            {
                // This is reached only when the object is absent. Filling then runs out of slots
                // at the last element, so the caller gets back the original array unchanged. For
                // example, removing C from [A,B] copies A and then returns [A,B].
                if (j == newArray.Length)
                    return array;

                newArray[j] = array[i];
                j++;
            }
            else
            {
                if (array[i] == @object)
                    found = true;
            }
        }

        if (!found)
            newArray = array;

        return newArray;
    }

    public static ScriptableUtilityObject[] BuiltinArrayFromCollection(ICollection collection)
    {
        // The size is taken from Count before enumeration, so the collection must not change while
        // it is being copied.
        var newArray = new ScriptableUtilityObject[collection.Count];
        var i = 0;
        foreach (var item in collection)
        {
            // An item of another type makes this cast throw. Null items are copied as null.
            newArray[i] = (ScriptableUtilityObject) item;
            i++;
        }

        return newArray;
    }

    /// <summary>
    /// The copy is shallow: both arrays refer to the same objects.
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayCopy(ScriptableUtilityObject[] array)
    {
        var newArray = new ScriptableUtilityObject[array.Length];
        for (var i = 0; i < array.Length; i++)
            newArray[i] = array[i];

        return newArray;
    }
}
