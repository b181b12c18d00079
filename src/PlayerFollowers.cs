using UnityEngine;

/// <summary>
/// The one NPC that follows the player (the pack mule, an escort). followerId is its NPC type, 0
/// for none; the save keeps it, and the follower comes back a moment after a load.
/// </summary>
public class PlayerFollowers : MonoBehaviour
{
    public int followerId;
    public NPC spawnedFollower;

    void Start()
    {
        Invoke("LoadFollower", 2f);
        InvokeRepeating("FollowTick", 1f, 0.5f);
    }

    void LoadFollower()
    {
        if (followerId == 0 && SaveHandler.instance != null && SaveHandler.instance.currentSave != null && SaveHandler.instance.currentSave.followerId != 0)
        {
            AddFollower(SaveHandler.instance.currentSave.followerId);
        }
    }

    Vector3 BehindPlayer(float distance)
    {
        return transform.position - transform.forward * distance;
    }

    /// <summary>
    /// Replaces any follower with a new NPC of the type, behind the player. It follows on its own,
    /// so its AI cycle does not move it.
    /// </summary>
    public void AddFollower(int typeId)
    {
        RemoveFollower();
        followerId = typeId;
        spawnedFollower = NPCHandler.instance.SpawnNpc(typeId, BehindPlayer(1.5f), true);
        if (spawnedFollower != null)
        {
            spawnedFollower.customBehaviour = true;
            spawnedFollower.returnDistance = 9999;
        }
    }

    public void RemoveFollower()
    {
        if (spawnedFollower != null)
        {
            NPCHandler.instance.RemoveNpc(spawnedFollower.uniqueId);
        }
        spawnedFollower = null;
        followerId = 0;
    }

    /// <summary>
    /// Removes the follower only if it is of this type.
    /// </summary>
    public void RemoveFollower(int typeId)
    {
        if (followerId == typeId)
        {
            RemoveFollower();
        }
    }

    // Walks after the player when more than 3 units behind, runs past 6, and is put back behind
    // the player when more than 30 away (after a teleport); one that is gone is spawned again.
    void FollowTick()
    {
        if (followerId == 0)
        {
            return;
        }
        if (spawnedFollower == null)
        {
            AddFollower(followerId);
            return;
        }
        if (!spawnedFollower.setup || spawnedFollower.dead)
        {
            return;
        }
        float distance = Vector3.Distance(transform.position, spawnedFollower.transform.position);
        if (distance > 30f)
        {
            spawnedFollower.pfinder.Stop();
            spawnedFollower.transform.position = BehindPlayer(1.5f);
        }
        else if (distance > 3f)
        {
            NPCAI.instance.SetNpcWalking(spawnedFollower, distance < 6f);
            spawnedFollower.pfinder.MoveTo(BehindPlayer(1.5f));
        }
        else if (distance < 2f && spawnedFollower.pfinder.moving)
        {
            spawnedFollower.pfinder.Stop();
            spawnedFollower.animations.PlayAnimation(spawnedFollower.animations.GetIdleAnimation());
        }
    }
}
