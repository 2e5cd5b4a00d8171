/*
 * Extension methods that set or shift a RectTransform's anchoredPosition, on both axes or on one
 * axis while keeping the other axis's current value. Each method fills one shared static Vector2
 * and assigns it, so no call builds a new vector.
 */
using UnityEngine;

public static class RectTransformExtension
{
    /// <summary>
    /// Scratch vector that every method reuses; Vector2 is a struct, so assigning it to
    /// anchoredPosition copies the value and leaves no link between transforms.
    /// </summary>
    static Vector2	vector2 = new Vector2();

    public static void SetAnchoredPosition(this RectTransform recttransform, float x, float y)
    {
        vector2.Set (x, y);
        recttransform.anchoredPosition = vector2;
    }

    public static void SetAnchoredPositionX(this RectTransform recttransform, float x)
    {
        vector2.Set (x, recttransform.anchoredPosition.y);
        recttransform.anchoredPosition = vector2;
    }

    public static void SetAnchoredPositionY(this RectTransform recttransform, float y)
    {
        vector2.Set (recttransform.anchoredPosition.x, y);
        recttransform.anchoredPosition = vector2;
    }

    public static void AddAnchoredPosition(this RectTransform recttransform, float x, float y)
    {
        vector2.Set (recttransform.anchoredPosition.x + x, recttransform.anchoredPosition.y + y);
        recttransform.anchoredPosition = vector2;
    }

    public static void AddPositionX(this RectTransform recttransform, float x)
    {
        vector2.Set (recttransform.anchoredPosition.x + x, recttransform.anchoredPosition.y);
        recttransform.anchoredPosition = vector2;
    }

    public static void AddPositionY(this RectTransform recttransform, float y)
    {
        vector2.Set (recttransform.anchoredPosition.x, recttransform.anchoredPosition.y + y);
        recttransform.anchoredPosition = vector2;
    }
}
