/*
 * Holds the state of one remote player: its Unit and model, its actor number, its last synced
 * position and yaw, its name, and the timer that paces position sends to it; on its first frame it
 * adds itself to the outline highlighting.
 */
using UnityEngine;

[System.Serializable]
public class NetworkPlayer : MonoBehaviour
{
    [HideInInspector] public Unit unit;
    [HideInInspector] public MusicPlayer musicPlayer;

    private void Start()
    {
        musicPlayer = gameObject.AddComponent<MusicPlayer>();
    }

    bool lateStart = false;
    private void Update()
    {
        if (!lateStart)
        {
            lateStart = true;
            UI_HighlightInteractables.instance.AddOutline(gameObject);
        }
    }

    public int actorId;

    public Vector3 syncPosition;
    public int syncRotation;

    //visuals
    public GameObject playerModel;

    public float updateToTimer;

    public EasyAnimator easyAnimator;
    internal string playerName;
}
