/*
 * Component-wise vector math: Multiply scales each axis separately, and Round2 rounds both
 * components with Mathf.Round.
 */
using UnityEngine;

public class VectorUtils : MonoBehaviour
{

    public static Vector3 Multiply(Vector3 lhs, Vector3 rhs)
    {
        return new Vector3(lhs.x * rhs.x, lhs.y * rhs.y, lhs.z * rhs.z);
    }

    public static Vector2 Round2(Vector2 v)
    {
        return new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
    }

    public virtual void Main()
    {
    }
}
