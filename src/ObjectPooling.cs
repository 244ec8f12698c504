/*
 * Keeps a growable list of clones of one PoolObject prefab under a shared parent. An inactive copy
 * counts as free, and GetObject either reuses a free copy or grows the list.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Pool/ObjectPooling")]
public class ObjectPooling{
    private List<PoolObject> objects;
    private PoolObject objectSample;
    private Transform objectsParent;

    public void Initialize(int count, PoolObject sample, Transform objects_parent){
        objects = new List<PoolObject>();
        objectSample = sample;
        objectsParent = objects_parent;

        for (var i = 0; i < count; i++)
            AddObject(sample, objects_parent);
    }

    /// <summary>
    /// Returns the first free copy, else adds one cloned from the sample.
    /// </summary>
    public PoolObject GetObject(){
        // The copy is returned still inactive, so two calls with no activation in between give the
        // same copy. PoolManager activates it right away.
        for (var i = 0; i < objects.Count; i++)
            if (!objects[i].gameObject.activeInHierarchy)
                return objects[i];

        AddObject(objectSample, objectsParent);
        return objects[objects.Count - 1];
    }

    private void AddObject(PoolObject sample, Transform objects_parent){
        var temp_object = Object.Instantiate(sample.gameObject);

        // Instantiate appends "(Clone)" to the name. Restoring the prefab name keeps name checks,
        // such as the one in GoodEat, working.
        temp_object.name = sample.name;
        temp_object.transform.SetParent(objects_parent);
        temp_object.transform.localPosition = Vector3.zero;

        objects.Add(temp_object.GetComponent<PoolObject>());

        if (temp_object.GetComponent<Animator>())
            temp_object.GetComponent<Animator>().StartPlayback();

        // Setting the new copy inactive marks it as free.
        temp_object.SetActive(false);
    }
}
