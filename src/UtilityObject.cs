using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

/// <summary>
/// Plain C# class, so Timer checks it by reference and it has no interval callback.
/// </summary>
public class UtilityObject
{
    public virtual bool OnTick(float deltaTime)
    {
        Debug.Log("WARNING: Unhandled OnTick.");
        return false;
    }
    public virtual IEnumerable OnTimeExpired(string reason)
    {
        Debug.Log("WARNING: Unhandled OnTimeExpired.");
        return null;
    }
    public static UtilityObject[] BuiltinArrayAdd(UtilityObject[] array, UtilityObject @object)
    {
        var self_ = new UtilityObject[checked(Extensions.get_length(array) + (int)1)];
        for (var i = 0; i < Extensions.get_length(array); i++)
            self_[i] = array[i];

        self_[checked((int)(Extensions.get_length(self_) - (int) 1))] = @object;
        return self_;
    }

    /// <summary>
    /// Returns -1 when absent.
    /// </summary>
    public static int BuiltinArrayFind(UtilityObject[] array, UtilityObject @object)
    {
        for (var i = 0; i < Extensions.get_length(array); i++)
            if ((bool) RuntimeServices.EqualityOperator(array[i], @object))
                return i;

        return -1;
    }

    public virtual void Main()
    {
    }
}
