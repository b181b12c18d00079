/*
 * Controls the crypt area. A bridge opens when the player shoots its rope with a bow or crossbow,
 * and the open state is saved in the GabriusCryptBridgeOpen variable so Start reopens it on later
 * loads. A stone gives or refreshes a Miasma buff. The class also holds state for a three-ring
 * rotating puzzle and its walls, driven through CirclePuzzleLever. Awake publishes the static
 * instance that other code uses to reach these methods.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Assets.Scripts.Handlers;
using static PlayerCommands;

public class GabriusGraveyardCrypt : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; if more than one exists, the last to wake wins.
    /// </summary>
    public static GabriusGraveyardCrypt instance;

    public GameObject bridgePathsCollider;

    public Interactable bridge;
    public Rect bridgePathsRect;

    public NPC boss;

    public bool bossDoorOpen;
    public GameObject bossDoorCollider;

    public EasyAnimator bridgeRope;

    public Interactable dmgStone;

    /// <summary>
    /// Each ring keeps an integer target angle and a float current angle.
    /// </summary>
    [Serializable]
    public class RotatingPuzzle
    {
        public Transform ring1;
        public Transform ring2;
        public Transform ring3;

        public int ring1Rotation;
        public int ring2Rotation;
        public int ring3Rotation;

        public float ring1RotationCurrent;
        public float ring2RotationCurrent;
        public float ring3RotationCurrent;

        /// <summary>
        /// Adds a quarter turn. When the target passes 360, both angles drop by 360, which keeps
        /// the gap between them. For example, 360 becomes 450 and then 90.
        /// </summary>
        public void Rotate1()
        {
            ring1Rotation += 90;

            if (ring1Rotation > 360)
            {
                ring1Rotation -= 360;
                ring1RotationCurrent -= 360;
            }
        }

        public void Rotate2()
        {
            ring2Rotation += 90;

            if (ring2Rotation > 360)
            {
                ring2Rotation -= 360;
                ring2RotationCurrent -= 360;
            }
        }

        public void Rotate3()
        {
            ring3Rotation += 90;

            if (ring3Rotation > 360)
            {
                ring3Rotation -= 360;
                ring3RotationCurrent -= 360;
            }

        }
    }

    public RotatingPuzzle rotatingPuzzle;

    /// <summary>
    /// Holds a wall object, its open flag and a rect. The open and close methods only flip the
    /// flag, and only when it is in the opposite state.
    /// </summary>
    [Serializable]
    public class RotatingPuzzleWall
    {
        internal Vector3 startPos;
        public GameObject rotatingPuzzleWall;
        public bool rotatingPuzzleDoorOpen;
        public Rect rotatingPuzzlePathsRect;

        public void OpenRotatingDoorPuzzle()
        {
            if (!rotatingPuzzleDoorOpen)
            {
                rotatingPuzzleDoorOpen = true;
            }
        }

        public void CloseRotatingDoorPuzzle()
        {
            if (rotatingPuzzleDoorOpen)
            {
                rotatingPuzzleDoorOpen = false;
            }
        }
    }

    public bool bridgeOpen;

    public RotatingPuzzleWall puzzleWall1;
    public RotatingPuzzleWall puzzleWall2;
    public RotatingPuzzleWall puzzleWall3;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// A player who already has Miasma has its time reset to 240 seconds; otherwise the buff is
    /// added with 240f and 1.
    /// </summary>
    void InteractDamageStone(Interactable i)
    {
        if (Player.instance.buffs.HasBuff(BuffHandler.Buff.Miasma))
        {
            Player.instance.buffs.SetBuffTime(BuffHandler.Buff.Miasma, 240f);
        }
        else
        {
            Player.instance.buffs.AddBuff(BuffHandler.Buff.Miasma, 240f, 1);
        }
    }

    void Start()
    {
        bridge.OnInteract += AttemptShootRope;
        dmgStone.OnInteract += InteractDamageStone;

        // A saved value of 1 means the bridge was opened before, so the same opening steps run
        // again on load.
        if(Variables.instance.GetVarIntValue("GabriusCryptBridgeOpen") == 1)
        {
            OpenBridge();
        }
    }

    void Update()
    {
    }

    /// <summary>
    /// Saves the flag first, then plays the bridge animation and hides the collider that blocked
    /// paths. The navigation grid is rebuilt so path finding can use the bridge. The interactable's
    /// collider is then disabled so the rope cannot be clicked again.
    /// </summary>
    public void OpenBridge()
    {
        Variables.instance.SetVarInt("GabriusCryptBridgeOpen", 1);

        bridgeOpen = true;

        bridge.GetComponent<EasyAnimator>().PlayAnimation(456);

        bridgePathsCollider.SetActive(false);

        FenreTo.RayCasterGrid.instance.ForceUpdateMap();

        AudioHandler.instance.PlaySound(513, new Vector3(1476, 30, 122));

        bridge.GetComponentInChildren<Collider>().enabled = false;
    } 

    /// <summary>
    /// Checks the equipped weapon's category. For a bow or crossbow it queues a sequence of
    /// commands the player cannot cancel: walk to the shooting spot, face the rope, play the shot,
    /// fire a projectile at the rope and call OpenBridge 0.5 seconds later. The two branches differ
    /// only in the animation and the start sound.
    /// </summary>
    public void AttemptShootRope(Interactable i)
    {
        if (ItemHandler.instance.ItemHasCategory(Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId, ItemHandler.ItemCategory.bow))
        {
            // Only the first move carries overrideQueue; the move after it and every other command
            // are added after it.
            Player.instance.commands.AddCommand(new Command_Move() { canBeCancelled = false, inputPosition = new Vector3(1475, 26, 118), overrideQueue = true });
            Player.instance.commands.AddCommand(new Command_Move() { canBeCancelled = false, inputPosition = new Vector3(1475, 26, 118) });
            Player.instance.commands.AddCommand(new Command_LookAtPosition() { canBeCancelled = false, pos = new Vector3(1477, 26, 123) });
            Player.instance.commands.AddCommand(new Command_PlayAnimation() { canBeCancelled = false, animationId = (int)UnitAnimator.Animation.attack1, timer = 0.4f });
            Player.instance.commands.AddCommand(new Command_CreateSimpleProjectile() { canBeCancelled = false, projectileId = 2, endGfx = 6, endSfx = 37, startSfx = 36, startTransform = Player.instance.transform, endPos = new Vector3(1476.35f, 30.84f, 122.37f), speed = 15 });
            Player.instance.commands.AddCommand(new Command_CallMethod() { canBeCancelled = false, method = OpenBridge, delayTimer = 0.5f });
        }
        else if (ItemHandler.instance.ItemHasCategory(Player.instance.equipment.GetSlot(ItemHandler.ItemType.weapon).itemId, ItemHandler.ItemCategory.crossbow))
        {
            Player.instance.commands.AddCommand(new Command_Move() { canBeCancelled = false, inputPosition = new Vector3(1475, 26, 118), overrideQueue = true });
            Player.instance.commands.AddCommand(new Command_Move() { canBeCancelled = false, inputPosition = new Vector3(1475, 26, 118) });
            Player.instance.commands.AddCommand(new Command_LookAtPosition() { canBeCancelled = false, pos = new Vector3(1477, 26, 123)});
            Player.instance.commands.AddCommand(new Command_PlayAnimation() { canBeCancelled = false, animationId = (int)UnitAnimator.Animation.crossbowAttack, timer = 0.4f });
            Player.instance.commands.AddCommand(new Command_CreateSimpleProjectile() { canBeCancelled = false, projectileId = 2, endGfx = 6, endSfx = 37, startSfx = 534, startTransform = Player.instance.transform, endPos = new Vector3(1476.35f, 30.84f, 122.37f), speed = 15});
            Player.instance.commands.AddCommand(new Command_CallMethod() { canBeCancelled = false, method = OpenBridge, delayTimer = 0.5f });
        }
        else
        {
            // Any other weapon only gets a notification, and nothing is queued.
            UI_Notifications.instance.ShowNotification("You need a ranged weapon to reach that.");
        }
    }

    void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Lever numbers 1 to 3 turn the matching ring; any other value is ignored.
    /// </summary>
    public void CirclePuzzleLever(int v)
    {
        if (v == 1)
        {
            rotatingPuzzle.Rotate1();
        }
        else if (v == 2)
        {
            rotatingPuzzle.Rotate2();
        }
        else if (v == 3)
        {
            rotatingPuzzle.Rotate3();
        }
    }

    List<FallingRock> fallingRocks = new List<FallingRock>();

    /// <summary>
    /// A timer and position pair for a rock.
    /// </summary>
    public class FallingRock
    {
        public float timer;
        public Vector3 pos;
    }

    public void SmashGround()
    {
    }

}
