using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses inactive copies of a prefab kept in a caller's list.
/// </summary>
public class ObjectPool
{
    public static readonly ObjectPool Get = new ObjectPool();

    public static void PreloadObjects(int count, GameObject prefab, Transform parent, List<GameObject> list)
    {
        for (int i = 0; i < count; i++)
        {
            Create(prefab, parent, list).SetActive(false);
        }
    }

    /// <summary>
    /// An inactive copy from the list, else a new copy added to it; the caller activates it.
    /// </summary>
    public GameObject Object(GameObject prefab, Transform parent, List<GameObject> list)
    {
        foreach (GameObject item in list)
        {
            if (!item.activeSelf) return item;
        }
        return Create(prefab, parent, list);
    }

    static GameObject Create(GameObject prefab, Transform parent, List<GameObject> list)
    {
        GameObject item = UnityEngine.Object.Instantiate(prefab);
        item.transform.SetParent(parent, false);
        list.Add(item);
        return item;
    }
}
