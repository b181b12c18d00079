/*
 * Holds path-like string keys for UI textures and integer sound ids as constants on two
 * MonoBehaviour classes whose Start and Update do nothing, so callers read the values statically
 * without needing a component instance.
 */
using UnityEngine;
using UnityEngine.UI;
namespace LUI
{
    public class DefaultUI : MonoBehaviour
    {
        public const string DefaultWindowBackground = "DefaultUI/DefaultWindowBackground";
        public const string DragWindowBar = "Common/DragWindowBar";
        public const string SliderHandle = "Common/SliderHandle";
        public const string Button = "DefaultUI/Button";
        public const string ButtonOutline = "DefaultUI/ButtonOutline";


        public const string ToggleTick = "Common/Tick";
        public const string ButtonClose = "Common/button_close";

        public const string WindowBarGlow = "DefaultUI/WindowBarGlow";
        public const string DefaultDragWindowBackground = "Common/DefaultDragWindowBackground";

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
    public class DefaultSounds : MonoBehaviour
    {
        /// <summary>
        /// Ids are shared: buttonClick and windowOpen are both 12, and dragStart and dragEnd are
        /// both 0, so anything keyed on the id gets the same entry for each pair.
        /// </summary>
        public const int buttonClick = 12;
        public const int windowOpen = 12;
        public const int windowClose = 13;
        public const int dragStart = 0;
        public const int dragEnd = 0;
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
