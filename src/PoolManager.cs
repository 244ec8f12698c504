/*
 * A static registry that maps names to ObjectPooling instances. PoolSetup builds it once, and
 * spawners query it to get an activated GameObject at a position, or null.
 */
using System;
using UnityEngine;

public static class PoolManager{
    [Serializable]
    public struct PoolPart{
        public string name;
        public PoolObject prefab;
        public int count;
        public ObjectPooling pool;
    }

    public static PoolPart[] pools;
    public static GameObject objectsParent;

    //Инициализируем пул объектов
    public static void Initialize(PoolPart[] newPools){
        pools = newPools;

        objectsParent = new GameObject();
        objectsParent.name = "Pool";

        for (var i = 0; i < pools.Length; i++)
            if (pools[i].prefab != null){
                // PoolPart is a struct, so writing through pools[i] stores the pool in the array
                // itself. Entries without a prefab get no pool.
                pools[i].pool = new ObjectPooling();
                pools[i].pool.Initialize(pools[i].count, pools[i].prefab, objectsParent.transform);
            }
    }

    //Метод берет объект из пула
    public static GameObject GetObject(string name, Vector3 position){
        GameObject obj = null;

        if (pools != null)
            for (var i = 0; i < pools.Length; i++)
                if (string.Compare(pools[i].name, name) == 0){
                    obj = pools[i].pool.GetObject().gameObject;
                    obj.transform.position = position;
                    obj.SetActive(true);
                    return obj;
                }

        return obj;
    }
}
