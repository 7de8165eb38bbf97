/*
 * Holds scene-wide object references set in the inspector, plus one GameObject list per
 * ObjectListType, reached through the static instance. The lists are created in Awake, so using
 * them before then hits a null list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectCache : MonoBehaviour
{
    public static GameObjectCache instance;

    public GameObject mainCanvas, mainCamera, gameController;
    public GameObject[] caves, buttons, purchaseButtons;
    /// <summary>
    /// One slot for each ObjectListType value below Num.
    /// </summary>
    private List<GameObject>[] objectLists = new List<GameObject>[(int)ObjectListType.Num];

    void Awake()
    {
        instance = this;

        for (int i = 0, iEnd = objectLists.Length; i < iEnd; i++)
            objectLists[i] = new List<GameObject>();
    }

    public void AddObject(ObjectListType type, GameObject go)
    {
        objectLists[(int)type].Add(go);
    }

    public void RemoveObject(ObjectListType type, GameObject go)
    {
        objectLists[(int)type].Remove(go);
    }

    public List<GameObject> GetObjectList(ObjectListType type)
    {
        // Returns the stored list itself, so changes made by callers change the cache.
        return objectLists[(int)type];
    }
}
