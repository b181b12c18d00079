/*
 * Reads artisan trade orders from a text source, offers the ones for the player's current map, and
 * carries out a trade by exchanging inventory items. GetOrders loads the list lazily. LoadOrders
 * walks the lines, remembering the last "Map=" header and stamping it on every order line that
 * follows. Trade takes an Order from a boxed argument array. It removes the required items, either
 * under their id or that id plus 1000000, grants the reward, records the order in completedTasks,
 * then refreshes the orders UI, posts a chat message and plays two sounds.
 */
namespace Assets.Scripts.Handlers
{
    using System.Collections.Generic;
    using UnityEngine;
    using static UI_Inventory;

    public class ArtisanOrdersHandler : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake and used by other scripts to reach this handler; if several exist, the
        /// last one to awake wins.
        /// </summary>
        public static ArtisanOrdersHandler instance;

        [System.Serializable]
        public class Order
        {
            /// <summary>
            /// Map cell the order belongs to; GetOrders compares it by exact Vector2 equality with
            /// Utils.GetMapPos().
            /// </summary>
            public Vector2 map;
            public int requiredItemId;
            public int requiredItemAmount;
            public int rewardItemId;
            public int rewardItemAmount;
        }

        public List<Order> orders = new List<Order>();
        /// <summary>
        /// Trade appends one entry per successful trade, so trading the same order twice adds it
        /// twice.
        /// </summary>
        public List<Order> completedTasks = new List<Order>();

        private void Awake()
        {
            ArtisanOrdersHandler.instance = this;
        }

        // Use this for initialization
        void Start()
        {

        }

        public List<Order> GetOrders()
        {
            // An empty list triggers a reload, so a source that yields no orders is re-read on
            // every call.
            if(this.orders.Count == 0)
            {
                this.LoadOrders();
            }
            return this.orders.FindAll(x => x.map == Utils.GetMapPos());
        }

        public void LoadOrders()
        {
            // Clearing first makes a reload replace the list rather than append duplicates.
            this.orders.Clear();

            // Order lines that appear before any "Map=" header are assigned map (0,0).
            var currentMap = Vector2.zero;

            var lines = FileReader.instance.ReadArtisanOrders();
            foreach (var line in lines)
            {
                if (line.StartsWith("//"))
                {
                    continue;
                }


                // For "Map=3,7" the text after '=' is split on ',' giving currentMap (3,7) for the
                // following order lines.
                if (line.StartsWith("Map="))
                {
                    var x = Utils.StringToInt(line.Split('=')[1].Split(',')[0]);
                    var y = Utils.StringToInt(line.Split('=')[1].Split(',')[1]);
                    currentMap = new Vector2(x, y);
                }
                else if (line.Contains(" "))
                {
                    // A line "10 5 20 1" becomes an order that needs 5 of item 10 and pays 1 of
                    // item 20; lines with no space are ignored.
                    Order tmpOrder = new Order();
                    tmpOrder.map = currentMap;
                    tmpOrder.requiredItemId = Utils.StringToInt(line.Split(' ')[0]);
                    tmpOrder.requiredItemAmount = Utils.StringToInt(line.Split(' ')[1]);
                    tmpOrder.rewardItemId = Utils.StringToInt(line.Split(' ')[2]);
                    tmpOrder.rewardItemAmount = Utils.StringToInt(line.Split(' ')[3]);

                    this.orders.Add(tmpOrder);
                }

            }
        }

        public void Trade(object[] vars)
        {
            // vars[0] must hold an Order, otherwise the cast throws.
            Order order = (Order)vars[0];
            // The order is recorded as completed only when one of the branches below pays out.

            if (UI_Inventory.instance.HasItem(order.requiredItemId, order.requiredItemAmount))
            {
                UI_Inventory.instance.RemoveItem(order.requiredItemId, order.requiredItemAmount);
                UI_Inventory.instance.AddItem(order.rewardItemId, order.rewardItemAmount, true);
            }
            else if (UI_Inventory.instance.HasItem(order.requiredItemId + 1000000, order.requiredItemAmount))
            {
                // Used only when the plain id is not held in the required amount.
                UI_Inventory.instance.RemoveItem(order.requiredItemId + 1000000, order.requiredItemAmount);
                UI_Inventory.instance.AddItem(order.rewardItemId, order.rewardItemAmount, true);
            }
            else
            {
                // Nothing is removed, recorded or announced when neither form of the item is held.
                return;
            }
            completedTasks.Add(order);
            UI_ArtisanOrders.instance.Activate();

            UI_Chatbox.instance.AddChatMessage("You have successfully completed an order!", UI_Chatbox.MessageType.gameplay);

            AudioHandler.instance.Play2DSound(854);
            AudioHandler.instance.Play2DSound(83);
        }

        // Update is called once per frame
        void Update()
        {

        }

    }
}
