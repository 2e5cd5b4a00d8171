/*
 * Extension methods that set or shift a transform's world position, local position, local scale or
 * Euler angles from plain floats. Each works on all three axes, or on one local axis while keeping
 * the others. Every method builds its value in one shared static Vector3 and then assigns it.
 * Since Vector3 is a struct, the transform gets a copy. Unity allows Transform access only from
 * the main thread, which is the only place these helpers can run.
 */
using UnityEngine;

public static class TransformExtension
{
    /// <summary>
    /// A reused scratch value. What it held before doesn't matter, because every method sets all
    /// three components before assigning.
    /// </summary>
    static Vector3	vector3 = new Vector3();

    public static void SetPosition(this Transform transform, float x, float y, float z)
    {
        vector3.Set (x, y, z);
        transform.position = vector3;
    }

    public static void AddPosition(this Transform transform, float x, float y, float z)
    {
        // The offset is added to the current world position. For example, (1,2,3) with
        // AddPosition(1,0,-1) becomes (2,2,2).
        vector3.Set (transform.position.x + x, transform.position.y + y, transform.position.z + z);
        transform.position = vector3;
    }

    public static void SetLocalPosition(this Transform transform, float x, float y, float z)
    {
        vector3.Set (x, y, z);
        transform.localPosition = vector3;
    }

    public static void AddLocalPosition(this Transform transform, float x, float y, float z)
    {
        vector3.Set (transform.localPosition.x + x, transform.localPosition.y + y, transform.localPosition.z + z);
        transform.localPosition = vector3;
    }

    public static void SetLocalPositionX(this Transform transform, float x)
    {
        vector3.Set (x, transform.localPosition.y, transform.localPosition.z);
        transform.localPosition = vector3;
    }

    public static void SetLocalPositionY(this Transform transform, float y)
    {
        vector3.Set (transform.localPosition.x, y, transform.localPosition.z);
        transform.localPosition = vector3;
    }

    public static void SetLocalPositionZ(this Transform transform, float z)
    {
        vector3.Set (transform.localPosition.x, transform.localPosition.y, z);
        transform.localPosition = vector3;
    }

    public static void SetLocalScale(this Transform transform, float x, float y, float z)
    {
        vector3.Set (x, y, z);
        transform.localScale = vector3;
    }

    public static void AddLocalScale(this Transform transform, float x, float y, float z)
    {
        vector3.Set (transform.localScale.x + x, transform.localScale.y + y, transform.localScale.z + z);
        transform.localScale = vector3;
    }

    public static void SetLocalScaleX(this Transform transform, float x)
    {
        vector3.Set (x, transform.localScale.y, transform.localScale.z);
        transform.localScale = vector3;
    }

    public static void SetLocalScaleY(this Transform transform, float y)
    {
        vector3.Set (transform.localScale.x, y, transform.localScale.z);
        transform.localScale = vector3;
    }

    public static void SetEulerAngles(this Transform transform, float x, float y, float z)
    {
        vector3.Set (x, y, z);
        transform.eulerAngles = vector3;
    }

    /// <summary>
    /// eulerAngles is read back from the rotation in the 0–360 range, so after setting 370 the sum
    /// starts from 10.
    /// </summary>
    public static void AddEulerAngles(this Transform transform, float x, float y, float z)
    {
        vector3.Set (transform.eulerAngles.x + x, transform.eulerAngles.y + y, transform.eulerAngles.z + z);
        transform.eulerAngles = vector3;
    }
}
