using System.Collections;
using UnityEngine;
using UnityScript.Lang;

public class ScriptableUtilityObject : ScriptableObject
{

    /// <summary>
    /// Returning true stops RegisterTick. This default returns false, so an un-overridden object
    /// ticks and logs every frame.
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
    /// <summary>
    /// Timer discards the result. An override written with yield never runs its body, because
    /// nothing enumerates it.
    /// </summary>
    public virtual IEnumerable OnTimeExpired(string reason)
    {
        Debug.Log("WARNING: Unhandled OnTimeExpired.");
        return null;
    }
    /// <summary>
    /// Returns a new array with the object appended. The input array is not changed.
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayAdd(ScriptableUtilityObject[] array, ScriptableUtilityObject @object)
    {
        var self_ = new ScriptableUtilityObject[checked(Extensions.get_length(array) + (int)1)];
        for (var i = 0; i < Extensions.get_length(array); i++)
            self_[i] = array[i];

        self_[checked((int)(Extensions.get_length(self_) - (int) 1))] = @object;
        return self_;
    }

    /// <summary>
    /// index must be in 0..length-1, e.g. [a,b] with x at 1 gives [a,x,b].
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayInsertAt(ScriptableUtilityObject[] array, ScriptableUtilityObject @object, int index)
    {
        var self_ = new ScriptableUtilityObject[checked(Extensions.get_length(array) + (int)1)];
        var j = 0;
        for (var i = 0; i < Extensions.get_length(array); i++)
        {
            if (j == index)
            {
                self_[j] = @object;
                j = checked((int)(j + (int)1));
            }

            self_[j] = array[i];
            j = checked((int)(j + (int)1));
        }

        return self_;
    }

    /// <summary>
    /// Uses Unity equality, so a destroyed entry matches null. Returns -1 when absent.
    /// </summary>
    public static int BuiltinArrayFind(ScriptableUtilityObject[] array, ScriptableUtilityObject @object)
    {
        for (var i = 0; i < Extensions.get_length(array); i++)
            if ((Object) array[i] == (Object) @object)
                return i;

        return -1;
    }

    /// <summary>
    /// Returns the input array itself when the object is absent.
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayRemove(ScriptableUtilityObject[] array, ScriptableUtilityObject @object)
    {
        MiscUtils.Assert(Extensions.get_length(array) > (int) 0, "array was empty");
        var self_ = new ScriptableUtilityObject[checked((int)(Extensions.get_length(array) - (int)1))];
        var j = 0;
        bool flag = false;
        for (var i = 0; i < Extensions.get_length(array); i++)
        {
            if ((Object) array[i] != (Object) @object)
            {
                // All other elements already fill the shorter array, so the object cannot be
                // present.
                if (j == Extensions.get_length(self_))
                    return array;

                self_[j] = array[i];
                j = checked((int)(j + (int)1));
            }
            else
            {
                if ((Object) array[i] == (Object) @object)
                    flag = true;
            }
        }

        if (!flag)
            self_ = array;

        return self_;
    }

    /// <summary>
    /// Each item must be a ScriptableUtilityObject, or the cast throws InvalidCastException.
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayFromCollection(ICollection collection)
    {
        var array_ = new ScriptableUtilityObject[collection.Count];
        var i = 0;
        IEnumerator enumerator_ = UnityRuntimeServices.GetEnumerator(collection);
        for (; enumerator_.MoveNext(); i = checked((int)(i + (int)1)))
        {
            var item = enumerator_.Current;
            array_[i] = (ScriptableUtilityObject) item;
            UnityRuntimeServices.Update(enumerator_, item);
        }

        return array_;
    }

    /// <summary>
    /// Copies references only, so the elements stay shared.
    /// </summary>
    public static ScriptableUtilityObject[] BuiltinArrayCopy(ScriptableUtilityObject[] array)
    {
        var self_ = new ScriptableUtilityObject[Extensions.get_length(array)];
        for (var i = 0; i < Extensions.get_length(array); i++)
            self_[i] = array[i];

        return self_;
    }
}
