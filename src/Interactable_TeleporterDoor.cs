/*
 * Implements a door that, when used outside item use, queues a fade to black, a teleport to
 * tpTransform, a memory clean-up, an optional camera rotation and a fade back in. Start registers
 * each door in the static list and zeroes the interaction timing before the base setup runs. The
 * first Update adds a door icon to the minimap.
 */
using System.Collections.Generic;
using static PlayerCommands;
using UnityEngine;

public class Interactable_TeleporterDoor : Interactable
{
    public static List<Interactable_TeleporterDoor> list = new List<Interactable_TeleporterDoor>();

    public bool rotateCamera;

    public int rotateCameraX;

    public int rotateCameraY;

    public Transform tpTransform;

    public Vector3 tpPosition;

    private bool lateStart;

    public override void Start()
    {
        list.Add(this);
        interactTime = 0.0f;
        interactDelay = 0.0f;
        base.Start();
    }

    public override void OnDrawGizmos()
    {
    }

    /// <summary>
    /// Returns the 100-unit map cell that holds the door. The int casts truncate toward zero, so x
    /// = 250, z = -30 gives (2, 0).
    /// </summary>
    public Vector2 GetCurrentMap()
    {
        var position = transform.position;
        return new Vector2((int)(position.x / 100f), (int)(position.z / 100f));
    }

    public override bool Interact()
    {
        // While an item is being used, the teleport is skipped, but base.Interact still runs and
        // true is returned.
        if (!UI_Inventory.instance.usingItem)
        {
            if (!CanInteract()) return false;
            if (tpTransform != null)
            {
                Player.instance.commands.AddCommand(new Command_CallMethod
                {
                    overrideQueue = true,
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeToBlack,
                    timer = 1f
                });
                Player.instance.commands.AddCommand(new Command_Teleport
                {
                    canBeCancelled = false,
                    pos = tpTransform.position
                });
                Player.instance.commands.AddCommand(new Command_CallMethod
                {
                    canBeCancelled = false,
                    method = GameHandler.CleanMemory
                });
                // Queued after the teleport so the rotation is applied at the destination. The
                // camera call takes rotateCameraY first and rotateCameraX second.
                Player.instance.commands.AddCommand(new Command_CallMethod
                {
                    canBeCancelled = false,
                    method = SetCameraRotation,
                    timer = 1f
                });
                Player.instance.commands.AddCommand(new Command_CallMethod
                {
                    canBeCancelled = false,
                    method = UI_FadeToBlack.instance.FadeOutOfBlack,
                    timer = 1f
                });
            }
        }
        base.Interact();
        return true;
    }

    public override Transform GetHighlightTransform()
    {
        return interactPositions[0];
    }

    public void SetCameraRotation()
    {
        if (rotateCamera)
            CBCameraController.instance.SetCameraRotation(rotateCameraY, rotateCameraX);
    }

    public override void Update()
    {
        base.Update();
        // lateStart makes the minimap icon registration run only on the first Update.
        if (!lateStart)
        {
            lateStart = true;
            UI_Minimap.instance.AddMapIcon(interactPositions[0], UI_Minimap.MapIconType.door, objectName);
        }
    }
}
