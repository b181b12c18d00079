/*
 * Opens or closes a door based on a check string evaluated every second, starting after eight
 * seconds. The door object slides toward its open or closed point each frame, and the blocking
 * collider and pathing grid change only when the state flips.
 */
using UnityEngine;

public class DungeonDoor : MonoBehaviour
{
    public bool bossDoorOpen = false;
    public GameObject bossDoorCollider;
    public GameObject bossDoor;
    public Transform bossDoorOpenPos;
    public Transform bossDoorClosedPos;

    public string checks;

    public int openSfx;
    public int openGfx;

    public int closeSfx;
    public int closeGfx;

    private void Start()
    {
        InvokeRepeating("Check", 8f, 1f);
    }

    public virtual void Check()
    {
        // The checks are evaluated with this door as the selected object, which is cleared
        // afterwards.
        CBActions.instance.selectedObject = this.gameObject;

        if (CBActions.instance.CheckCBChecks(checks, this))
            OpenBossDoor();
        else
            CloseBossDoor();

        CBActions.instance.selectedObject = null;
    }

    public void OpenBossDoor()
    {
        if (!bossDoorOpen)
        {
            bossDoorOpen = true;
            // Disabling the collider and forcing a grid update lets the pathing grid reflect the
            // opened doorway.
            bossDoorCollider.SetActive(false);

            FenreTo.RayCasterGrid.instance.ForceUpdateMap();

            // An id of zero means no sound or effect is played.
            if (openSfx != 0)
                AudioHandler.instance.PlaySound(openSfx, bossDoor.transform.position);

            if (openGfx != 0)
                GFXHandler.instance.PlayEffect(openGfx, bossDoor.transform.position);
        }
    }

    public void CloseBossDoor()
    {
        if (bossDoorOpen)
        {
            bossDoorOpen = false;
            bossDoorCollider.SetActive(true);

            FenreTo.RayCasterGrid.instance.ForceUpdateMap();

            if (closeSfx != 0)
                AudioHandler.instance.PlaySound(closeSfx, bossDoor.transform.position);

            if (closeGfx != 0)
                GFXHandler.instance.PlayEffect(closeGfx, bossDoor.transform.position);
        }
    }

    private void Update()
    {
        // The door opens slowly, at 0.5 units per second, and closes at 3 units per second.
        if (bossDoorOpen)
            bossDoor.transform.position = Vector3.MoveTowards(bossDoor.transform.position, bossDoorOpenPos.position, 0.5f * Time.deltaTime);
        else
            bossDoor.transform.position = Vector3.MoveTowards(bossDoor.transform.position, bossDoorClosedPos.position, 3f * Time.deltaTime);
    }
}
