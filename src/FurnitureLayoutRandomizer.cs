using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows exactly one randomly chosen child and hides the rest; a parent with no children throws on
/// the index.
/// </summary>
public class FurnitureLayoutRandomizer : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        List<GameObject> layouts = new List<GameObject>();

        foreach (Transform child in transform)
        {
            layouts.Add(child.gameObject);
            child.gameObject.SetActive(false);
        }

        layouts[Random.Range(0, layouts.Count)].SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
