/*
 * Implements a light toggled by interaction. Its lit state is stored as "1" or "0" in
 * PositionStatesHandler under its position, and actionName is set to Light or Extinguish to match.
 */
using UnityEngine;

public class Interactable_ToggleableLight : Interactable
{
    public GameObject fire;

    public override void Start()
    {
        base.Start();
        OnInteract += InteractChair;
        // The key truncates y to an int, so y 2.7 becomes 2. Start and the toggle must build the
        // key the same way to find the stored state.
        if (PositionStatesHandler.instance.GetState(new Vector3(transform.position.x, (int)transform.position.y, transform.position.z)) == "1")
        {
            fire.SetActive(true);
            this.actionName = "Extinguish";
        }
        else
        {
            fire.SetActive(false);
            actionName = "Light";
        }
    }

    void InteractChair(Interactable i)
    {
        if (fire.activeInHierarchy)
        {
            fire.SetActive(false);
            PositionStatesHandler.instance.SetState(new Vector3(transform.position.x, (int)transform.position.y, transform.position.z), "0");
            actionName = "Light";
        }
        else
        {
            fire.SetActive(true);
            PositionStatesHandler.instance.SetState(new Vector3(transform.position.x, (int)transform.position.y, transform.position.z), "1");
            actionName = "Extinguish";
        }
    }

    void Update()
    {

    }
}
