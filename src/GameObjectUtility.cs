/*
 * Static helpers for plain GameObject arrays that either append one element by copying into a new
 * array or test membership.
 */
using UnityEngine;

public class GameObjectUtility
{

    public static GameObject[] BuiltinArrayAdd(GameObject[] array, GameObject @object)
    {
        // Each append allocates and copies the whole array, so adding n items one at a time costs
        // O(n²) copies in total.
        var newArray = new GameObject[array.Length + 1];
        for (var i = 0; i < array.Length; i++)
            newArray[i] = array[i];

        newArray[newArray.Length - 1] = @object;
        return newArray;
    }

    public static bool BuiltinArrayFind(GameObject[] array, GameObject @object)
    {
        for (var i = 0; i < array.Length; i++)
            if (array[i] == @object)
                return true;

        return false;
    }
}
