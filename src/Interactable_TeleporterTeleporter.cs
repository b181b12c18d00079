/*
 * Implements a teleporter that, when used outside item use, sends the player to tpTransform
 * through the player's TeleportSpell. Interaction time and delay are set to zero, and a door icon
 * is added to the minimap on the first Update.
 */
using static PlayerCommands;
using UnityEngine;

public class Interactable_TeleporterTeleporter : Interactable
{
    public bool rotateCamera;

    public int rotateCameraX;

    public int rotateCameraY;

    public Transform tpTransform;

    public Vector3 tpPosition;

    private bool lateStart;

    public override void Start()
    {
        interactTime = 0.0f;
        interactDelay = 0.0f;
        base.Start();
    }

    public override void OnDrawGizmos()
    {
    }

    public Vector2 GetCurrentMap()
    {
        var position = transform.position;
        return new Vector2((int)(position.x / 100f), (int)(position.z / 100f));
    }

    public override bool Interact()
    {
        if (!UI_Inventory.instance.usingItem)
        {
            if (!CanInteract()) return false;
            // With tpTransform unset, the interaction still returns true but no teleport happens.
            if (tpTransform != null) Player.instance.attacks.TeleportSpell(tpTransform.position);
        }
        base.Interact();
        return true;
    }

    public void SetCameraRotation()
    {
        if (rotateCamera)
            CBCameraController.instance.SetCameraRotation(rotateCameraY, rotateCameraX);
    }

    public override void Update()
    {
        base.Update();
        // lateStart makes the icon registration run once.
        if (!lateStart)
        {
            lateStart = true;
            UI_Minimap.instance.AddMapIcon(interactPositions[0], UI_Minimap.MapIconType.door, objectName);
        }
    }
}
