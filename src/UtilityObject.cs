/*
 * Gives a plain C# base class with logging default callbacks for Timer's RegisterTick and
 * RegisterTimer overloads. It also has array append and search helpers that always build or scan
 * arrays by copying.
 */
using System.Collections;
using UnityEngine;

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
        var newArray = new UtilityObject[array.Length + 1];
        for (var i = 0; i < array.Length; i++)
            newArray[i] = array[i];

        newArray[newArray.Length - 1] = @object;
        return newArray;
    }

    public static int BuiltinArrayFind(UtilityObject[] array, UtilityObject @object)
    {
        for (var i = 0; i < array.Length; i++)
            if (object.Equals(array[i], @object))
                return i;

        return -1;
    }

    public virtual void Main()
    {
    }
}
