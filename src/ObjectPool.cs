using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPoolItem
{
    public GameObject objectToPool;
    public int amountToPool;
    public bool shouldExpand = true;

    public ObjectPoolItem(GameObject obj, int amt, bool exp = true)
    {
        this.objectToPool = obj;
        // Clamped to at least 2 (0 becomes 2) only when built here; items set in the Inspector
        // keep their value.
        this.amountToPool = Mathf.Max(amt, 2);
        this.shouldExpand = exp;
    }
}

public class ObjectPooler : Singleton<ObjectPooler>
{

    public static ObjectPooler SharedInstance;
    public List<ObjectPoolItem> itemsToPool; //use this list to configure the different objects that you want to pool
    /// <summary>
    /// Index i matches itemsToPool[i] and positions[i].
    /// </summary>
    public List<List<GameObject>> pooledObjectsList;
    private List<GameObject> pooledObjects;
    /// <summary>
    /// Slot last handed out per list, where the next search starts.
    /// </summary>
    private List<int> positions;

    [Range(0, 10)]
    [SerializeField] private float delayInitObjectPool = 3.5f;

    public void Start()
    {
        Invoke("InitObjectPool", delayInitObjectPool);
    }

    public void InitObjectPool()
    {
        SharedInstance = this;
        pooledObjectsList = new List<List<GameObject>>();
        pooledObjects = new List<GameObject>();
        positions = new List<int>();

        for (int i = 0; i < itemsToPool.Count; i++)
        {
            ObjectPoolItemToPooledObject(i);
        }
    }

    public GameObject GetPooledObject(int index)
    {
        // With 4 slots and last position 1, i runs 2 to 5, checking slots 2, 3, 0, 1.
        int siz = pooledObjectsList[index].Count;
        // Covers every slot, the last returned one last.
        for (int i = positions[index] + 1; i <= positions[index] + pooledObjectsList[index].Count; i++)
        {
            // Objects are returned still inactive; the caller activates them, otherwise later
            // searches can return them again.
            if (!pooledObjectsList[index][i % siz].activeInHierarchy)
            {
                positions[index] = (i % siz);
                return pooledObjectsList[index][i % siz];
            }
        }

        // A grown object is appended without moving positions; with no growth allowed, a full pool
        // yields null.
        if (itemsToPool[index].shouldExpand)
        {
            GameObject obj = Instantiate(itemsToPool[index].objectToPool);
            obj.SetActive(false);
            obj.transform.parent = this.transform;
            pooledObjectsList[index].Add(obj);
            return obj;


        }


        return null;
    }
    /// <summary>
    /// Shared buffer cleared by both getters below, so each returned list is overwritten by the
    /// next call to either.
    /// </summary>
    List<GameObject> activeObjs = new List<GameObject>();
    public List<GameObject> GetActiveGameObject(int index)
    {
        activeObjs.Clear();
        for(int i=0,siz = pooledObjectsList[index].Count; i < siz; i++)
        {
            if (pooledObjectsList[index][i].activeInHierarchy)
            {
                activeObjs.Add(pooledObjectsList[index][i]);
            }
        }
        return activeObjs;
    }
    public List<GameObject> GetInActiveGameObject(int index)
    {
        activeObjs.Clear();
        for (int i = 0, siz = pooledObjectsList[index].Count; i < siz; i++)
        {
            if (!pooledObjectsList[index][i].activeInHierarchy)
            {
                activeObjs.Add(pooledObjectsList[index][i]);
            }
        }
        return activeObjs;
    }
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            InitObjectPool();
        }
    }
    public List<GameObject> GetAllPooledObjects(int index)
    {
        // Returns the live list, not a copy.
        return pooledObjectsList[index];
    }

    /// <summary>
    /// Needs InitObjectPool to have run. Builds the new item's instances at once and returns its
    /// index for GetPooledObject.
    /// </summary>
    public int AddObject(GameObject GO, int amt = 3, bool exp = true)
    {
        ObjectPoolItem item = new ObjectPoolItem(GO, amt, exp);
        int x = itemsToPool.Count;
        itemsToPool.Add(item);
        ObjectPoolItemToPooledObject(x);
        return x;
    }

    private void ObjectPoolItemToPooledObject(int index)
    {
        ObjectPoolItem item = itemsToPool[index];
        // Rebound for each item, so it always holds the list built last.
        pooledObjects = new List<GameObject>();
        for (int i = 0; i < item.amountToPool; i++)
        {
            GameObject obj = Instantiate(item.objectToPool);
            obj.SetActive(false);
            obj.transform.parent = this.transform;
            pooledObjects.Add(obj);
        }
        pooledObjectsList.Add(pooledObjects);
        positions.Add(0);
    }
}
