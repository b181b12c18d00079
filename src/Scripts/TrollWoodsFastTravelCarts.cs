/*
 * Loads the cart routes once in Start, then listens to every dialogue option the player picks. A
 * pick that matches a route's dialogue id, node and option queues a ride to that route's
 * wayshrine. The list is filled before the handler is subscribed, so no pick is ever matched
 * against a half-read list. OnDestroy removes the subscription, so the handler stops once the
 * component is gone.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Scripts
{
    /// <summary>
    /// The carts of the troll woods: picking a destination in a cart driver's dialogue rides the
    /// player to a wayshrine. The routes (dialogue id, node, option, wayshrine id) are read from
    /// Data/XMLs/FastTravelCarts.xml; the ride is the same queued sequence as the Ogre Town cart:
    /// fade to black, teleport, refresh visible NPCs, fade back in.
    /// </summary>
    public class TrollWoodsFastTravelCarts : MonoBehaviour
    {
        class Route
        {
            public string dialogueId;
            public int node;
            public int option;
            public int wayshrine;
        }

        List<Route> routes = new List<Route>();

        void Start()
        {
            string path = Path.Combine(Application.dataPath, "Data/XMLs/FastTravelCarts.xml");
            // With no XML file the list stays empty and no option ever starts a ride, but the
            // dialogue subscription below still happens.
            if (File.Exists(path))
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the document from fetching external DTDs or entities while
                // it loads.
                doc.XmlResolver = null;
                doc.LoadXml(File.ReadAllText(path));
                foreach (XmlNode node in doc["carts"].ChildNodes)
                {
                    // Non-element children such as XML comments are skipped, so only element
                    // entries become routes.
                    if (node.NodeType != XmlNodeType.Element) continue;
                    routes.Add(new Route { dialogueId = Utils.GetXmlString(node, "dialogue"), node = Utils.GetXmlInt(node, "node"), option = Utils.GetXmlInt(node, "option"), wayshrine = Utils.GetXmlInt(node, "wayshrine") });
                }
            }

            DialogueHandler.instance.OnPlayerPickOption += OnPlayerPickOption;
        }

        private void OnDestroy()
        {
            DialogueHandler.instance.OnPlayerPickOption -= OnPlayerPickOption;
        }

        void OnPlayerPickOption(string dialogueId, int node, int option)
        {
            foreach (Route r in routes)
            {
                // The first matching route wins. The return after it means a duplicate route for
                // the same option is never reached. A route whose wayshrine id gives null from
                // GetWayshrine ends the search without any ride.
                if (r.dialogueId == dialogueId && r.node == node && r.option == option)
                {
                    FastTravel.FastTravelLocation destination = FastTravel.instance.GetWayshrine(r.wayshrine);
                    if (destination != null)
                    {
                        Ride(destination.position);
                    }
                    return;
                }
            }
        }

        /// <summary>
        /// All four commands are uncancellable. NPC visibility is rechecked after the teleport and
        /// before the fade back in, so the player arrives to the NPCs at the new spot.
        /// </summary>
        void Ride(Vector3 position)
        {
            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
            {
                canBeCancelled = false,
                method = UI_FadeToBlack.instance.FadeToBlack,
                timer = 1
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_Teleport()
            {
                canBeCancelled = false,
                pos = position,
                timer = 2
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
            {
                canBeCancelled = false,
                method = NPCHandler.instance.CheckVisibleNpcs,
                timer = 0.1f
            });

            Player.instance.commands.AddCommand(new PlayerCommands.Command_CallMethod()
            {
                canBeCancelled = false,
                method = UI_FadeToBlack.instance.FadeOutOfBlack,
                timer = 1f
            });

            // The sound plays as soon as the ride is queued, not when the teleport command runs.
            AudioHandler.instance.Play2DSound(908);
        }
    }
}
