/*
 * Keeps reusable copies of pooledObject under its own transform. Start makes pooledAmount inactive
 * copies, and GetPooledObject hands out the first inactive one, or adds a new copy when all are
 * active, so the pool grows and never shrinks.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public GameObject pooledObject;
    public int pooledAmount = 5;

    private List<GameObject> pooledObjects = new List<GameObject>();

    void Start()
    {
        for (int i = 0; i < pooledAmount; i++)
        {
            AddPooledObject();
        }
    }

    public GameObject GetPooledObject()
    {
        GameObject obj = pooledObjects.Find(o => !o.activeSelf);
        return obj != null ? obj : AddPooledObject();
    }

    private GameObject AddPooledObject()
    {
        GameObject obj = Instantiate(pooledObject, transform);
        obj.SetActive(false);
        pooledObjects.Add(obj);
        return obj;
    }
}
