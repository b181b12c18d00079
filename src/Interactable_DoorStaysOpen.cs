/*
 * A door that slides and turns between an Open marker and a Closed marker, with a blocker collider
 * that is on while the door is closed. Interact, Open and Close change the open flag, and
 * UpdateState plays a sound, sets the blocker and refreshes the raycast grid. Update moves the
 * door toward the matching marker each frame, but only while the player is near. ActiveCheck runs
 * every two seconds and sets active when the player is within 20 units. With alwaysOpen set, the
 * blocker stays off and Interact always leaves the door open.
 */
using System;
using UnityEngine;

public class Interactable_DoorStaysOpen : Interactable
{
    public bool alwaysOpen;

    public bool open;

    public float movementSpeed = 10;
    public float rotationSpeed = 5;

    public Transform doorObject;
    public Transform openTransform;
    public Transform closedTransform;

    public GameObject closedCollider;
    public bool active;

    public override void Start()
    {
        // Each reference left empty is found by child name. ClosedBlocker must exist when
        // closedCollider is unset, or reading .gameObject on the null result throws.
        if (doorObject == null)
        {
            doorObject = transform.Find("TheDoor");

        }
        if (openTransform == null)
        {
            openTransform = transform.Find("Open");
        }
        if (closedTransform == null)
        {
            closedTransform = transform.Find("Closed");
        }
        if (closedCollider == null)
        {
            closedCollider = transform.Find("ClosedBlocker").gameObject;
        }
        AudioHandler.instance.DisableSounds();
        if (!alwaysOpen)
        {
            closedCollider.SetActive(true);
            Debug.Log("set collider true " + gameObject.name);
        }
        else
        {
            closedCollider.SetActive(false);
        }
        // The random first delay of 0 to 2 seconds staggers the distance checks of different
        // doors. Until the first check runs, active is false and the door does not move.
        InvokeRepeating("ActiveCheck", UnityEngine.Random.Range(0f, 2f), 2f);
        AudioHandler.instance.EnableSounds();
        base.Start();
    }

    public Vector2 GetCurrentMap()
    {
        // Each axis is divided by 100 and truncated toward zero. Example: x 250 and z -30 give (2,
        // 0), because -0.3 truncates to 0.
        return new Vector2((int)(transform.position.x / 100), (int)(transform.position.z / 100));
    }
    public override bool Interact()
    {
        if (!CanInteract())
        {
            return false;
        }
        // For an alwaysOpen door the toggle is overridden, so every interaction leaves it open and
        // plays the open sound again.
        open = !open;
        if (alwaysOpen)
        {
            open = true;
        }
        UpdateState();
        base.Interact();
        // Returns true whenever CanInteract passed, whatever base.Interact returns.
        return true;
    }

    public void UpdateState()
    {
        // Both markers are switched on at the start and off again at the end, so they always
        // finish hidden.
        openTransform.gameObject.SetActive(true);
        closedTransform.gameObject.SetActive(true);
        if (open)
        {
            if (!alwaysOpen)
            {
                closedCollider.gameObject.SetActive(false);
            }
            AudioHandler.instance.PlaySound(434, transform.position);
        }
        else
        {
            if (!alwaysOpen)
            {
                closedCollider.gameObject.SetActive(true);
            }
            AudioHandler.instance.PlaySound(433, transform.position);
        }
        openTransform.gameObject.SetActive(false);
        closedTransform.gameObject.SetActive(false);
        Debug.Log("updated state " + gameObject.name+" open?" + open + " active?" + closedCollider.activeInHierarchy);
        if (!alwaysOpen)
        {
            FenreTo.RayCasterGrid.instance.ForceUpdateMap();
        }
    }

    private void ActiveCheck()
    {
        // The distance is measured to the player held by OpenWorldLoader, so that loader must
        // exist whenever this runs.
        active = Vector3.Distance(transform.position, OpenWorldLoader.instance.player.transform.position) < 20f;
    }
    public override void Update()
    {
        if (active)
        {
            if (open)
            {
                // MoveTowards moves at most movementSpeed × deltaTime each frame, for example 10 ×
                // 0.02 = 0.2 units, and stops exactly on the marker. The Slerp covers a
                // rotationSpeed × deltaTime share of the remaining angle each frame, so the turn
                // slows as it nears the marker.
                doorObject.transform.position = Vector3.MoveTowards(doorObject.transform.position, openTransform.position, movementSpeed * Time.deltaTime);
                doorObject.transform.rotation = Quaternion.Slerp(doorObject.transform.rotation, openTransform.transform.rotation, rotationSpeed * Time.deltaTime);
            }
            else
            {
                doorObject.transform.position = Vector3.MoveTowards(doorObject.transform.position, closedTransform.position, movementSpeed * Time.deltaTime);
                doorObject.transform.rotation = Quaternion.Slerp(doorObject.transform.rotation, closedTransform.transform.rotation, rotationSpeed * Time.deltaTime);
            }
            // base.Update also runs only while the door is active.
            base.Update();
        }
    }

    public void Close()
    {
        if (open != false)
        {
            open = false;
            // For an alwaysOpen door UpdateState is skipped, so Close only clears the flag. There
            // is no sound, no blocker change and no grid refresh, but Update still moves the door
            // to the Closed marker.
            if (!alwaysOpen)
            {
                UpdateState();
            }
        }
    }

    public void Open()
    {
        // Open and Close both do nothing when the door is already in the requested state.
        if (open != true)
        {
            open = true;
            if (!alwaysOpen)
            {
                UpdateState();
            }
        }
    }
}
