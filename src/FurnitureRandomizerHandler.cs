/*
 * Loads furniture prefabs from Resources once per Type, and FurnitureRandomizer draws from them
 * with GetRandom.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FurnitureRandomizerHandler : MonoBehaviour
{
    public static FurnitureRandomizerHandler instance;

    public enum Type
    {
        bed,
        chair,
        desk,
        prop,
        rug,
        table,
        storage
    }

    public List<LoadedCategory> loadedCategories = new List<LoadedCategory>();

    public class LoadedCategory
    {
        public Type type;
        public List<GameObject> objects = new List<GameObject>();
    }

    /// <summary>
    /// Stops a second Setup call from adding duplicate categories.
    /// </summary>
    public bool setup;

    private void Awake()
    {
        instance = this;
    }

    public void Setup()
    {
        if (setup) return;
        setup = true;
        foreach (Type type in Enum.GetValues(typeof(Type)))
        {
            loadedCategories.Add(new LoadedCategory()
            {
                type = type,
                objects = Resources.LoadAll<GameObject>("FurnitureRandomizer/" + type.ToString() + "/").ToList()
            });
        }
    }

    /// <summary>
    /// Setup must have run first; a type has exactly one category because Setup runs once, and
    /// Random.Range excludes the count.
    /// </summary>
    public GameObject GetRandom(Type type)
    {
        var category = loadedCategories.SingleOrDefault(x => x.type == type);
        return category.objects[UnityEngine.Random.Range(0, category.objects.Count)];
    }

    private void Update()
    {
        
    }
}
