/*
 * Walks the hierarchy depth-first, so each child is followed in the list by its own descendants.
 * An object with no children gives an empty list.
 */
using System.Collections.Generic;
using UnityEngine;

// 子孫のGameObjectを全て取得する（自分自身は含まない）
public static class GetAllChildren
{
    public static List<GameObject> GetAll(GameObject obj)
    {
        List<GameObject> allChildren = new List<GameObject>();
        GetChildren(obj, allChildren);
        return allChildren;
    }

    static void GetChildren(GameObject obj, List<GameObject> allChildren)
    {
        foreach (Transform child in obj.transform)
        {
            allChildren.Add(child.gameObject);
            GetChildren(child.gameObject, allChildren);
        }
    }
}
