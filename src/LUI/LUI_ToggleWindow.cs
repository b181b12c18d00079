using UnityEngine;
namespace LUI
{
    /// <summary>
    /// Holds a reference to a drag window and has no behaviour of its own.
    /// </summary>
    public class LUI_ToggleWindow : MonoBehaviour
    {
        public LUI_DragWindow dragWindow;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
