/*
 * Shows icons over world objects in a screen-space container, each icon tied to a target Transform
 * plus an offset. Add builds a hidden 35 by 35 container with a stretched image and a hover
 * tooltip, and stores it in the icons list. Every half second after SetupUI, CheckVisible shows an
 * icon only when the player is within its view distance, its checks pass and no cinematic is
 * running, and drops icons whose target is gone. FixedUpdate keeps the visible icons placed over
 * their moving targets.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LUI;

namespace Assets.Scripts.UI
{
    public class UI_HUDIcons : MonoBehaviour
    {
        public static UI_HUDIcons instance;

        [Serializable]
        public class Icon
        {
            public string name;

            public LUIRect container;
            public Transform target;
            public Vector3 worldOffset;
            public float viewDistance;
            public bool visible;
            public LUI_Image image_icon;

            /// <summary>
            /// Condition string passed to CBActions.CheckCBChecks on each visibility pass.
            /// </summary>
            public string checks;
        }

        [SerializeField]
        List<Icon> icons = new List<Icon>();

        public LUIRect container;

        private void Awake()
        {
            instance = this;
        }

        public void SetupUI()
        {
            LUI_Core.instance.Setup();
            container = LUI_Core.instance.AddEmptyContainer("HUDIcons");

            InvokeRepeating("CheckVisible", 2, 0.5f);
        }

        public Icon Add(string icon, string tooltip, Transform target)
        {
            // The default offset puts the icon 2.5 units above the target's position.
            return Add(icon, tooltip, target, new Vector3(0, 2.5f, 0));
        }

        public Icon Add(string icon, string tooltip, Transform target, Vector3 worldOffset)
        {
            return Add(icon, tooltip, target, worldOffset, "");
        }

        /// <summary>
        /// Returns null and adds nothing when target is null. The container is named after the
        /// target's GameObject and starts inactive; viewDistance is set to 7 units here for every
        /// icon made through these overloads, unless the returned Icon is changed afterwards.
        /// </summary>
        public Icon Add(string icon, string tooltip, Transform target, Vector3 worldOffset, string checks)
        {
            if(target != null)
            {
                Icon ic = new Icon();
                ic.checks = checks;

                ic.name = icon;
                ic.target = target;
                ic.worldOffset = worldOffset;
                ic.viewDistance = 7f;

                ic.container = LUI_Core.instance.AddContainer("HUDIcon-" + target.gameObject.name, Position.center, Position.center, Vector2.zero, new Vector2(35, 35), container);
                ic.container.SetActive(false);
                ic.image_icon = LUI_Core.instance.AddImage("OverheadIcons/" + icon, Position.center, Position.center, Vector2.zero, Vector2.zero, ic.container);
                ic.image_icon.SetStretch(0, 1, 0, 1);

                //Tooltip
                Utils.AddUIMouseHover(tooltip, ic.image_icon);

                icons.Add(ic);

                return ic;
            }
            else
            {
                Debug.Log("hud icon " + icon + " target null??");
            }

            return null;
        }

        /// <summary>
        /// Each icon with a target is shown or hidden on every pass: one 6 units from the player
        /// whose checks pass is shown and placed, one 8 units away is hidden. Icons whose target
        /// was destroyed have their container destroyed inside the loop and are removed from the
        /// list only after it, since removing during the foreach would break the enumeration.
        /// </summary>
        void CheckVisible()
        {
            foreach (Icon icon in icons)
            {
                if (icon.target != null)
                {
                    if (Vector3.Distance(Player.instance.transform.position, icon.target.position) < icon.viewDistance)
                    {
                        if (CBActions.instance.CheckCBChecks(icon.checks, this) && !CinematicMaster3000.instance.CinematicActive())
                        {
                            icon.visible = true;
                            icon.container.SetActive(true);
                            icon.container.DrawAtWorldPosition(icon.target.position + icon.worldOffset);
                        }
                        else
                        {
                            icon.visible = false;
                            icon.container.SetActive(false);
                        }
                    }
                    else
                    {
                        icon.visible = false;
                        icon.container.SetActive(false);
                    }
                }
                else
                {
                    icon.container.Destroy();
                }
            }

            icons.RemoveAll(item => item.target == null);
        }

        /// <summary>
        /// Repositions only icons marked visible; hidden ones wait for the next half-second check.
        /// </summary>
        private void FixedUpdate()
        {
            foreach (Icon icon in icons)
            {
                if (icon.visible)
                {
                    if (icon.target != null)
                    {
                        icon.container.DrawAtWorldPosition(icon.target.position + icon.worldOffset);
                    }
                }
            }
        }

        public void RemoveAllIconsByName(object[] vars)
        {
            RemoveAllIconsByName((string)vars[0]);
        }

        /// <summary>
        /// Destroys the container of every icon with the given name, then removes the entries whose
        /// container compares equal to null.
        /// </summary>
        internal void RemoveAllIconsByName(string v)
        {
            foreach(Icon i in icons)
            {
                if(i.name == v)
                {
                    i.container.Destroy();
                }
            }

            icons.RemoveAll(x => x.container == null);
        }
    }
}
