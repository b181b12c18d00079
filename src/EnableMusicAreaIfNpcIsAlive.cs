/*
 * Every half second, starting after 2 seconds, activates or deactivates the GameObject holding the
 * MusicArea depending on whether an NPC with type npcId exists.
 */
using UnityEngine;

public class EnableMusicAreaIfNpcIsAlive : MonoBehaviour
{
    public int npcId;

    private MusicArea ma;

    void Start()
    {
        InvokeRepeating("Tick500", 2f, .5f);

        ma = GetComponent<MusicArea>();
    }

    void Tick500()
    {
        if (NPCHandler.instance.GetNpcByTypeId(npcId) != null)
        {
            ma.gameObject.SetActive(true);
        }
        else
        {
            ma.gameObject.SetActive(false);
        }
    }

    void Update()
    {
        
    }
}
