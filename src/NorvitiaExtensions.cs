/*
 * Extension methods that replace one axis of a Transform's local position, relative to its parent,
 * and keep the other two. Each reads localPosition, builds a new Vector3 and assigns it back.
 */
using UnityEngine;

public static class NorvitiaExtensions
{
    public static void SetX(this Transform transform, float x)
    {
        var localPosition = transform.localPosition;
        // Vector3 is a struct, so changing a field of the value returned by the property would not
        // reach the Transform; the new vector must be written back.
        localPosition = new Vector3(x, localPosition.y, localPosition.z);
        transform.localPosition = localPosition;
    }

    public static void SetY(this Transform transform, float y)
    {
        var localPosition = transform.localPosition;
        localPosition = new Vector3(localPosition.x, y, localPosition.z);
        transform.localPosition = localPosition;
    }

    public static void SetZ(this Transform transform, float z)
    {
        var localPosition = transform.localPosition;
        localPosition = new Vector3(localPosition.x, localPosition.y, z);
        transform.localPosition = localPosition;
    }
}
