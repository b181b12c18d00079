/*
 * Compares a blocking loop with a coroutine doing the same work. Q runs ten million random
 * distance tests within a single frame. E starts Fade, which spreads the same tests over many
 * frames. OnGUI prints the running time, so a stalled frame shows as a frozen number.
 */
using UnityEngine;
using System.Collections;

public class CoroutineTest : MonoBehaviour
{
    void Start()
    {
    }
    
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Q))
        {
            int counter = 0;
            for (int i = 0; i < 10000000; i++) 
            {
                // Random.Range with int arguments excludes the maximum, so the points lie on an
                // integer grid from 0 to 9 on x and z.
                if (Vector3.Distance(transform.position, new Vector3(Random.Range(0, 10), 0, Random.Range(0, 10))) < 5f)
                {
                    counter++;
                }
            }
            Debug.Log("ok " + counter);
        }

        if (Input.GetKeyDown(KeyCode.E))
        {
            StartCoroutine("Fade");
        }
    }

    IEnumerator Fade()
    {
        Debug.Log("Starting");
        int counter = 0;
        int perframe = 0;
        for (int i = 0; i < 10000000; i++)
        {
            Debug.Log(i.ToString());
            if (Vector3.Distance(transform.position, new Vector3(Random.Range(0, 10), 0, Random.Range(0, 10))) < 5f)
            {
                counter++;
            }
            // perframe climbs to 1001 before a yield resets it, so each frame handles 1002
            // iterations, and ten million take about 9,980 frames.
            if (perframe > 1000)
            {
                perframe = 0;
                yield return null;
            }
            else
            {
                perframe++;
            }
            
        }
        Debug.Log("ok " + counter);
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0, 0, 100, 100), Time.time.ToString());
    }
}
