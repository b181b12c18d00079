/*
 * Holds an active flag and a DragonBossHandler reference that Init sets.
 */
using UnityEngine;

public class DragonStone : MonoBehaviour
{
    public bool active = true;
    private DragonBossHandler handler;
    public void Init(DragonBossHandler h) { handler = h; }
}
