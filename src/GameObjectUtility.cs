using UnityEngine;
using UnityScript.Lang;

public class GameObjectUtility
{

    /// <summary>
    /// Returns a new array one longer. The input array is not changed.
    /// </summary>
    public static GameObject[] BuiltinArrayAdd(GameObject[] array, GameObject @object)
    {
        var self_ = new GameObject[checked(Extensions.get_length(array) + (int)1)];
        for (var i = 0; i < Extensions.get_length(array); i++)
            self_[i] = array[i];

        self_[checked((int)(Extensions.get_length(self_) - (int) 1))] = @object;
        return self_;
    }

    /// <summary>
    /// Returns a bool, while the other Find helpers return an index.
    /// </summary>
    public static bool BuiltinArrayFind(GameObject[] array, GameObject @object)
    {
        for (var i = 0; i < Extensions.get_length(array); i++)
            if ((bool) ((Object) array[i] == (Object) @object))
                return true;

        return false;
    }
}
