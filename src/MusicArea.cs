/*
 * Registers an area that selects music and ambience ids with the audio handler and decides whether
 * it is active from condition checks. Start parses the checks string once into generatedChecks,
 * and CBChecks then reruns those checks to set active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml.Serialization;
using UnityEngine.UI;

public class MusicArea : MonoBehaviour
{
    public int musicId, ambienceId;
    public bool speedUpTransition;
    public int priority;
    public bool active = true;
    public string checks;
    public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();

    void Start()
    {
        AudioHandler.instance.musicAreas.Add(this);

        // An empty string leaves generatedChecks as an empty list.
        if (checks != "")
        {
            generatedChecks = CBActions.instance.CreateCBChecks(checks);
        }

        // An exact unit scale is treated as a setup error; the area's size is expected to come
        // from the transform scale rather than the collider.
        if (transform.localScale == new Vector3(1, 1, 1))
        {
            Debug.LogError("MusicArea " + gameObject.name + " size wrong!!!!!! set collider size to 1,1,1 and use transform scale instead");
        }
    }

    /// <summary>
    /// Sets active to the outcome of CheckCBChecks on the checks parsed in Start.
    /// </summary>
    public void CBChecks()
    {
        if (CBActions.instance.CheckCBChecks(generatedChecks, this))
        {
            active = true;
        }
        else
        {
            active = false;
        }
    }

    void Update()
    {

    }
}
