/*
 * Holds the last-woken instance in a static field, with scene references to lights and boats; it
 * has no behaviour of its own.
 */
using UnityEngine;

public class CharacterCreationHandler : MonoBehaviour
{
    public GameObject lights;
    public GameObject afterCCLight;
    public GameObject[] boatsToDisable;

    public static CharacterCreationHandler instance;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
    }

    void Update()
    {

    }
}
