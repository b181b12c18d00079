/*
 * Shows a text tooltip that follows the mouse after a short delay. Activate builds a hidden text
 * container from vars[0], using vars[1] as the cursor offset when two arguments are given. Update
 * reveals it once 0.25 seconds have passed and keeps it clamped to the screen each frame, and
 * Deactivate destroys it. The active flag keeps a second Activate from building another container
 * before Deactivate runs.
 */
using LUI;
using UnityEngine;

public class UI_SimpleMouseHover : MonoBehaviour
{
    public static UI_SimpleMouseHover instance;

    public LUIRect container;

    public Vector2 defaultOffset = new Vector2(10, 10);

    private bool active = false;

    public float showTimer;
    public Vector2 currentOffset;
    private void Awake()
    {
        instance = this;
    }
    public void Activate(object[] vars)
    {
        if (!active)
        {
            active = true;
            if (vars.Length == 2)
            {
                currentOffset = (Vector2)vars[1];
            }
            else
            {
                currentOffset = defaultOffset;
            }
            container = LUI_Core.AddText(25, TextAnchor.UpperLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(300, 150), null, (string)vars[0]);
            showTimer = 0.25f;
            container.SetActive(false);
        }
    }
    public void Deactivate(object[] vars)
    {
        if (active)
        {
            active = false;
            if (container != null)
            {
                container.Destroy();
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The container is created hidden, so it first appears 0.25 seconds after activation but
        // follows the cursor from the start.
        if (active)
        {
            if (showTimer > 0)
            {
                showTimer -= 1f * Time.deltaTime;
                if (showTimer <= 0)
                {
                    container.SetActive(true);
                }
            }
            container.FollowCursor(currentOffset);
            container.ClampRectToScreen();
        }
    }
}
