/*
 * Holds shared UI state for a scene, reached through a static instance set in Awake: canvases,
 * default font settings, cursor textures and the main camera. Each frame it raycasts from the
 * mouse when a camera is set and brings the main canvas back on Escape. Other methods query
 * pointer state and switch the default game panels off or on as a group.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LUI
{
    public class CBUI : MonoBehaviour
    {
        public static CBUI instance;

        public Canvas canvas, dontDestroyCanvas;

        public RectTransform canvasRect, dontDestroyCanvasRect;

        /// <summary>
        /// ResetAllWindows restores the positions of the windows in this list.
        /// </summary>
        public List<LUIRect> draggableRects = new List<LUIRect>();

        public bool setup;

        public Font defaultFont;
        public int defaultFontSize = 20;
        public Color defaultFontColor = Color.white;
        public Color textShadowColor = Color.black;

        public RenderMode renderMode;

        public Texture2D[] cursorTextures;
        public LUIRect container;
        public Camera     mainCamera;

        void Awake()
        {
            instance = this;
        }

        public void ResetAllWindows()
        {
            foreach (LUIRect rect in draggableRects)
            {
                rect.ResetPosition();
            }
        }

        void Start()
        {
        }

        void OnGUI()
        {
        }

        /// <summary>
        /// Asks the current EventSystem whether the pointer is over a UI object, so the scene needs
        /// an EventSystem.
        /// </summary>
        public bool HoveringOverUI()
        {
            return EventSystem.current.IsPointerOverGameObject();
        }

        public GameObject GetCurrentHoveringUI()
        {
            return EventSystem.current.currentSelectedGameObject;
        }

        public Vector2 GetCanvasSize()
        {
            return canvasRect.sizeDelta;
        }

        void UpdateCursor()
        {
            // Nothing is cast until a camera has been set, for example through SetMainCamera.
            if(instance.mainCamera == null)
            {
                return;
            }

            RaycastHit hit;
            Ray ray = instance.mainCamera.ScreenPointToRay(Input.mousePosition);
            Physics.Raycast(ray, out hit);
        }

        public void ChangeCursorTexture(int id)
        {
            // id indexes cursorTextures directly, so it must lie within the array. The hotspot is
            // the texture's top-left corner.
            Cursor.SetCursor(cursorTextures[id], Vector3.zero, CursorMode.Auto);
        }

        public void Update()
        {
            UpdateCursor();

            // Escape only brings the canvas back while it is hidden; it never hides it.
            if (Input.GetKeyDown(KeyCode.Escape) && canvas.gameObject.activeInHierarchy == false)
            {
                canvas.gameObject.SetActive(true);
            }
        }

        public Vector2 GetMouseAbsolutePosition()
        {
            return Input.mousePosition;
        }

        public void SetMainCamera(Camera c)
        {
            // The camera's transform is also given to CBLOD, so both follow the same camera.
            CBLOD.cam = c.transform;
            mainCamera = c;
        }

        public void DisableDefaultUI()
        {
            //DISABLE AUDIO
            AudioHandler.instance.DisableSounds();
            // Sounds stay disabled while these panels are deactivated. They are enabled again
            // before the ability and storage panels are disabled.
            UI_ItemTooltips.instance.Deactivate();
            UI_BottomRightTabs.instance.Deactivate();
            UI_HUD.instance.Deactivate();
            UI_ActionBar.instance.Deactivate();
            UI_Buffs.instance.Deactivate();
            UI_Cursor.instance.SetMouseHoverText("");
            UI_Minimap.instance.Deactivate();
            UI_Chatbox.instance.Deactivate();
            UI_QuestTracker.instance.Deactivate();
            //Enable sounds again.
            AudioHandler.instance.EnableSounds();
            UI_UnitSelectedAbility.instance.Disable();
            UI_StorageBagHandler.instance.Disable();
        }

        /// <summary>
        /// Turns the same panels back on, except the tooltips and the cursor text, with no muting
        /// around the calls.
        /// </summary>
        public void EnableDefaultUI()
        {
            UI_Chatbox.instance.Activate();
            UI_Minimap.instance.Activate();
            UI_HUD.instance.Activate();
            UI_Buffs.instance.Activate();
            UI_ActionBar.instance.Activate();
            UI_BottomRightTabs.instance.Activate();
            UI_QuestTracker.instance.Activate();
            UI_UnitSelectedAbility.instance.Enable();
            UI_StorageBagHandler.instance.Enable();
        }
    }
}
