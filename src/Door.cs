/*
 * Animates a door between two yaw angles and swaps the active collider as it opens or closes. On
 * closing, any unit inside the pathsRect area is moved to its nearest interact position, so none
 * stays in the doorway.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public bool open;
    public Transform doorObject;
    public int closedRotation;
    public int openRotation;
    public BoxCollider collider_open;
    public BoxCollider collider_closed;
    public Rect pathsRect;

    private float doorRot;

    private void Start()
    {
        UpdatePaths();
        UpdateColliders();
    }

    private void UpdateColliders()
    {
        if (open)
        {
            collider_open.enabled = true;
            collider_closed.enabled = false;
        }
        else
        {
            collider_open.enabled = false;
            collider_closed.enabled = true;
        }
        
    }

    public void Toggle()
    {
        open = !open;
        UpdatePaths();
        UpdateColliders();
    }

    void UpdatePaths()
    {
        if (!open)
        {
            foreach (Unit npc in UnitHandler.instance.GetUnitsInArea(GetRect()))
            {
                npc.transform.position = Utils.GetClosestTransform(GetComponent<Interactable>().interactPositions.ToArray(), npc.transform.position).position;
            }
        }
    }

    public Rect GetRect()
    {
        // pathsRect is offset by the door's X and Z, so a rect at (-1, 2) on a door at (5, 0, 3)
        // starts at (4, 5).
        return new Rect() { position = new Vector2(transform.position.x + pathsRect.x, transform.position.z + pathsRect.y), size = pathsRect.size };
    }

    private void OnDrawGizmos()
    {
        Utils.DrawGizmoRect(GetRect());
    }

    private void Update()
    {
        if (open)
        {
            // A Lerp factor of 10 times deltaTime closes about a sixth of the remaining angle per
            // frame at 60 fps.
            doorRot = Mathf.Lerp(doorRot, openRotation, 10f * Time.deltaTime);
        } else
        {
            doorRot = Mathf.Lerp(doorRot, closedRotation, 10f * Time.deltaTime);
        }

        doorObject.transform.localRotation = Quaternion.Euler(0, doorRot, 0);
    }
}
