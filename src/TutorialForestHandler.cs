/*
 * Opens a tutorial door for five seconds and animates a rock between two fixed poses. Open shows
 * the entrance, starts the timer and plays sound 71. Update counts the timer down by frame time
 * and calls Close at zero, which hides the entrance and plays the sound again. Every frame the
 * rock moves toward the open or closed pose that matches doorOpen.
 */
using UnityEngine;

public class TutorialForestHandler : MonoBehaviour
{
    public static TutorialForestHandler instance;
    public bool doorOpen;
    public GameObject doorEntranceRock;
    public GameObject doorEntrance;
    public float closeTimer;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        doorEntrance.SetActive(false);

    }

    public void Open()
    {
        // Ignored while the door is already open, so repeated calls do not restart the 5-second
        // timer.
        if (!doorOpen)
        {
            doorOpen = true;
            doorEntrance.SetActive(true);
            closeTimer = 5f;
            AudioHandler.instance.PlaySound(71, doorEntrance.transform.position);
        }
    }

    public void Close()
    {
        doorOpen = false;
        doorEntrance.SetActive(false);
        AudioHandler.instance.PlaySound(71, doorEntrance.transform.position);
    }

    void Update()
    {
        if (closeTimer > 0f)
        {
            closeTimer -= 1f * Time.deltaTime;
            if (closeTimer <= 0f)
            {
                Close();
            }
        }

        if (doorOpen)
        {
            // MoveTowards moves the rock at 1 unit per second and stops exactly on the target.
            doorEntranceRock.transform.position = Vector3.MoveTowards(doorEntranceRock.transform.position, new Vector3(105.56f, 6.42f, 1359.04f), 1f * Time.deltaTime);
            // Slerp with t = deltaTime covers a fraction of the remaining angle each frame, so the
            // tilt eases toward the target instead of reaching it at a fixed time.
            doorEntranceRock.transform.rotation = Quaternion.Slerp(doorEntranceRock.transform.rotation, Quaternion.Euler(-17f, 236.506f, 0f), 1f * Time.deltaTime);
        }
        else
        {
            doorEntranceRock.transform.position = Vector3.MoveTowards(doorEntranceRock.transform.position, new Vector3(103.86f, 6.42f, 1357.91f), 1f * Time.deltaTime);
            doorEntranceRock.transform.rotation = Quaternion.Slerp(doorEntranceRock.transform.rotation, Quaternion.Euler(0f, 236.506f, 0f), 1f * Time.deltaTime);
        }
    }
}
