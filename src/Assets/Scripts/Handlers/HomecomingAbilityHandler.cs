/*
 * Loads fast-travel locations from XML files, adds a minimap icon for each one, and runs the
 * travel sequence when the player picks a destination. Activate and Deactivate only forward to the
 * UI window. Teleport expects vars[0] to be the destination position and vars[1] the chosen
 * HomecomingLocation. It refuses travel in combat; otherwise it sets the ability cooldown and
 * queues an uncancellable chain of player commands: fade out, step, teleport, memory cleanup,
 * possible restart, fade in, walk into place, idle. The singleton instance is set in Awake, so
 * other scripts can use it from their Start onward.
 */
namespace Assets.Scripts.Handlers
{
    using Assets.Scripts.UI;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Xml;
    using UnityEngine;

    public class HomecomingAbilityHandler : MonoBehaviour
    {
        public static HomecomingAbilityHandler instance;

        /// <summary>
        /// Entries present before Start, for example set in the inspector, make Start skip XML
        /// loading entirely.
        /// </summary>
        public List<HomecomingLocation> homecomingLocations = new List<HomecomingLocation>();

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            if (homecomingLocations.Count > 0)
            {
                // If locations already have loaded, don't reload them
                return;
            }

            // Read all xmls in the folder for homecoming locations
            foreach (string file in Directory.GetFiles(Path.Combine(Application.dataPath, "Data/XMLs/HomecomingLocations"), "HomecomingLocations*.xml"))
            {
                // Each matching file is read whole; Directory.GetFiles throws if the folder does
                // not exist.
                TextAsset ta = new TextAsset(File.ReadAllText(file));

                XmlDocument xmlDoc = new XmlDocument();
                // A null resolver stops LoadXml from fetching external DTDs or entities referenced
                // by the file.
                xmlDoc.XmlResolver = null;

                xmlDoc.LoadXml(ta.text);

                // Each file needs a root element named locations. Each child node becomes one
                // location, built from its name, pos and checks values.
                foreach (XmlNode xn in xmlDoc["locations"].ChildNodes)
                {
                    HomecomingLocation h = new HomecomingLocation();

                    h.name = Utils.GetXmlString(xn, "name");
                    h.pos = Utils.StringToVector3(Utils.GetXmlString(xn, "pos"));
                    // The checks text is turned into condition objects by CBActions and kept on
                    // the location for other code to evaluate.
                    h.generatedChecks = CBActions.instance.CreateCBChecks(Utils.GetXmlString(xn, "checks"));

                    homecomingLocations.Add(h);

                    // Add a minimap icon
                    GameObject g = new GameObject("Homecoming " + h.name);
                    // The empty GameObject exists only as a transform for the minimap icon to
                    // follow.
                    g.transform.position = h.pos;
                    UI_Minimap.instance.AddMapIcon(g.transform, UI_Minimap.MapIconType.custom, "MinimapIcons/Tavern", 16, "Fast travel: " + h.name);
                }
            }
        }

        public void Activate()
        {
            UI_HomecomingAbility.instance.Activate();
        }

        public void Deactivate()
        {
            UI_HomecomingAbility.instance.Deactivate(null);
        }

        public void Teleport(object[] vars)
        {
            // vars[1] is cast and may be null; the null check below covers only the second
            // cooldown case.
            HomecomingLocation h = (HomecomingLocation)vars[1];
            if (Player.instance.IsInCombat())
            {
                UI_Notifications.instance.ShowNotification("You cannot use this ability in combat.");
            }
            else
            {
                // Cooldown choice: holding item 1019 gives 2 s. Otherwise, a destination within 30
                // units of the fixed point together with the trait gives 2 s. Anything else gives
                // 600 s. For example, no item, the trait, and a target 20 units from that point
                // give 2 s.
                if (UI_Inventory.instance.HasItem(1019))
                {
                    Player.instance.attacks.SetAbilityCooldown(DataLists.Abilities._103, 2f);
                }
                else if (h != null && Vector3.Distance(new Vector3(2374.091f, 62.72f, 876.6797f), h.pos) < 30 && Traits.instance.HasTrait(DataLists.Traits._1201))
                {
                    Player.instance.attacks.SetAbilityCooldown(DataLists.Abilities._103, 2f);
                }
                else
                {
                    Player.instance.attacks.SetAbilityCooldown(DataLists.Abilities._103, 600f);	//10min
                }

                Vector3 pos = (Vector3)vars[0];
                // Only this first command overrides the queue. Every command here is
                // uncancellable, so the player cannot break the sequence partway.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { overrideQueue = true, canBeCancelled = false, method = UI_FadeToBlack.instance.FadeToBlack });
                // MoveTowards caps the step at 3 units, so the player walks at most 3 units toward
                // the target while the screen fades.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Move { canBeCancelled = false, inputPosition = Vector3.MoveTowards(Player.instance.transform.position, pos, 3), timer = 1.25f });
                // The landing point is 2 units behind the target along the player's facing when
                // Teleport is called; the forced walk later covers that gap.
                Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport { canBeCancelled = false, pos = pos - 2 * Player.instance.transform.forward, timer = 1f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = GameHandler.CleanMemory });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = GameHandler.instance.RestartGameDuringTeleportOrAfkIfNeeded });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod { canBeCancelled = false, method = UI_FadeToBlack.instance.FadeOutOfBlack, timer = 0.1f });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_ForceMove { canBeCancelled = false, pos = pos, timer = 1f, speed = 2f, animationId = Player.instance.animations.anim_walk, lookAtTarget = true });
                Player.instance.commands.AddCommand(new PlayerCommands.Command_PlayAnimation { canBeCancelled = false, animationId = Player.instance.animations.GetIdleAnimation() });
                AudioHandler.instance.Play2DSound(DataLists.Audio._930);
            }
            // Runs in both branches, so the window closes even when travel was refused for combat.
            Deactivate();
        }

        private void Update()
        {
        }

        [Serializable]
        public class HomecomingLocation
        {
            public string name;
            public Vector3 pos;
            public List<CBActions.CBCheck> generatedChecks = new List<CBActions.CBCheck>();
        }
    }
}
