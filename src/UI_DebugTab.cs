/*
 * Runs a debug tab that tracks XP and loot rates and offers quick cheat toggles. AddXp and AddItem
 * accumulate amounts into Counter entries keyed by skill type or item id. A once-per-second
 * Tick1000, started in SetupUI, advances each counter's elapsed seconds and can sell non-coin
 * inventory items for half price. While the tab is active it also rebuilds the whole scroll view
 * of buttons and counter rows, keeping the scroll position. SetupUI must run before Toggle or any
 * tick that draws, because both use container.
 */
using LUI;
using System.Collections.Generic;
using UnityEngine;

public class UI_DebugTab : MonoBehaviour
{
	/// <summary>
	/// One tracked rate: amount gained over time seconds. XP counters are matched by skillType and
	/// loot counters by itemId; the other key keeps its default value.
	/// </summary>
	public class Counter
	{
		public SkillsHandler.SkillType skillType;
		public int amount;
        public int time;
        public int timeSinceUpdate;
		public string name;
		public int itemId;
		public float GetValue()
        {
			float value = 0;

			// Scales the amount from time seconds to one hour. Example: 150 XP over 30 s gives
			// 3600 / 30 * 150 = 18000.
			value = 3600f / time * amount;

			return value;
        }

		public string GetText()
        {
            string text = "";
			float value = 3600f / time * amount;
			// Rates above 10000 are shown in thousands, so 18000 becomes "18k" and 12500 becomes
			// "12.5k", while 9000 stays "9000".
			if (value > 10000)
			{
				text = ((value / 1000f).ToString("##.#")) + "k";
			}
            else
            {
				text = ((int)value).ToString();
            }


			string am = amount.ToString();
			// Amounts over 1000 are shown in thousands with two decimals, so 1500 becomes "1.50k".
			if (amount > 1000)
			{
				am = (amount/1000f).ToString("N2")+"k";
			}

			// Produces text such as "18k/h   150/30s" for 150 gained over 30 s.
			text +=  "/h   "+am+"/"+time.ToString()+"s";
			return text;
		}
    }
	public List<Counter> xpCounters = new List<Counter>();
	public List<Counter> lootCounters = new List<Counter>();

	public LUIRect container;
	public LUIRect container_content;
	public static UI_DebugTab instance;
	private bool active;
	public LUI.LUI_ScrollView scrollView;
	/// <summary>
	/// When set, each tick converts inventory items into coins. The "sell" button flips it.
	/// </summary>
	public bool sellLoot;
	private void Awake()
	{
		instance = this;
	}

	public void SetupUI()
	{
		LUI_Core.instance.Setup();

		// The container is parented under the bottom-right tabs background, so UI_BottomRightTabs
		// has to be set up first.
		container = LUI.LUI_Core.instance.AddEmptyContainer("UI/DebugTab", UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());



		UI_BottomRightTabs.instance.AddTitle("Debug stuff", container);


		// Tick1000 starts one second after setup and then runs every second, whether or not the
		// tab is shown.
		InvokeRepeating("Tick1000", 1f, 1f);
	}

	public void Activate()
	{
		if (scrollView != null)
		{
			scrollView.Destroy();
		}

		// Setting active before calling Tick1000 makes that call redraw the tab at once instead of
		// at the next second.
		active = true;
		Tick1000();
	}

	public void Deactivate()
	{
		active = false;
		if (container != null)
		{
			container.SetActive(active);

		}
	}

	public void Toggle()
	{
		active = !active;

		if (active)
		{
			Activate();
		}

		// Shows or hides the container directly; when turning the tab on, Activate redraws it
		// first.
		container.SetActive(active);
	}

	public void AddXp(SkillsHandler.SkillType t, int xp)
	{
		bool isInList = false;
		// Linear search by skill type. The first gain for a skill creates a counter whose time
		// starts at 1 second.
		foreach (Counter counter in xpCounters)
		{

			if (t == counter.skillType)
			{
				counter.amount += xp;
                // Each gain resets timeSinceUpdate, which Tick1000 increments for every XP
                // counter.
                counter.timeSinceUpdate = 0;
				isInList = true;
				break;
			}
		}

		if (!isInList)
		{
			xpCounters.Add(new Counter() { skillType = t, time = 1, amount = xp });
		}

	}
	public void AddItem(int itemId, int amount)
	{
		bool isInList = false;
		foreach (Counter counter in lootCounters)
		{

			if (itemId == counter.itemId)
			{
				counter.amount += amount;
				counter.timeSinceUpdate = 0;
				isInList = true;
				break;
			}
		}

		if (!isInList)
		{
			lootCounters.Add(new Counter() { itemId = itemId, time = 1, amount = amount });
		}
	}







	private void Tick1000()
	{

		foreach (Counter counter in xpCounters)
		{
			counter.timeSinceUpdate++;	
		}
		// Elapsed time advances only for counters with a positive amount, so a cleared counter
		// stays paused until AddXp or AddItem adds to it again.
		foreach (Counter counter in xpCounters)
		{
            if (counter.amount > 0)
            {
				counter.time++;
			}
		}
		foreach (Counter counter in lootCounters)
		{
			if (counter.amount > 0)
			{
				counter.time++;
			}
		}

		if (sellLoot)
        {
           foreach (UI_Inventory.ItemSlot slot in UI_Inventory.instance.itemSlots)
            {
                // Empty slots (typeId 0) and coins are kept. Every other item is removed, and half
                // its price, truncated to an int, is added as coins and counted as coin loot; for
                // example, a price of 15 gives 7 coins.
                if (slot.GetItem().typeId != 0 && slot.GetItem().typeId != DataLists.Items.Coins)
                {
					UI_Inventory.instance.AddItem(DataLists.Items.Coins, (int)(slot.GetItem().price * 0.5f));
					AddItem(DataLists.Items.Coins, (int)(slot.GetItem().price * 0.5f));
					slot.ClearSlot();
				}
			}

			// While selling is on, every loot counter except item id 131 is dropped on each tick.
			lootCounters.RemoveAll(x => x.itemId != 131);
        }


		if (active)
        {
			// The scroll offset is read before the view is destroyed and reapplied to the new one,
			// so the per-second rebuild does not jump back to the top.
			float lastPosition = 0;
			if (scrollView != null) { lastPosition = scrollView.GetContentPosition().y; }
			if (scrollView != null) 
			{ 
				scrollView.Destroy();
			}
			scrollView = LUI.LUI_Core.instance.AddScrollView(null, LUI.Position.topLeft, LUI.Position.topLeft, new Vector2(0, -45), new Vector2(container.GetSize().x, container.GetSize().y-45), 2000, container);
			scrollView.SetContentPosition(new Vector2(0, lastPosition));
			container_content = scrollView.contentContainer;



			// Rows are laid out top-down: each row sits index * 25 px below startY, and index
			// advances after every row.
			int index = 0;
			int startY = 0;

			int spaceing = 25;
			LUI_Button b;

			LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(0, startY - index * spaceing), new Vector2(400, 25), container_content, "speed");
			LUI_Core.instance.AddButton("1", Position.topLeft, Position.topLeft, new Vector2(45, startY - index * spaceing), new Vector2(20, 20), delegate (object[] x) { UI_DevConsole.instance.Command("speed 1"); }, null, container_content);
			LUI_Core.instance.AddButton("2", Position.topLeft, Position.topLeft, new Vector2(65, startY - index * spaceing), new Vector2(20, 20), delegate (object[] x) { UI_DevConsole.instance.Command("speed 2"); }, null, container_content);
			LUI_Core.instance.AddButton("3", Position.topLeft, Position.topLeft, new Vector2(85, startY - index * spaceing), new Vector2(20, 20), delegate (object[] x) { UI_DevConsole.instance.Command("speed 3"); }, null, container_content);
			LUI_Core.instance.AddButton("5", Position.topLeft, Position.topLeft, new Vector2(105, startY - index * spaceing), new Vector2(20, 20), delegate (object[] x) { UI_DevConsole.instance.Command("speed 5"); }, null, container_content);

			index++;

			b = LUI_Core.instance.AddButton("scenes", Position.topLeft, Position.topLeft, new Vector2(5, startY - index * spaceing), new Vector2(40, 20), delegate (object[] x) { 
				string name = "DontLoadNearbyScenes";
				// The "scenes" button flips the DontLoadNearbyScenes PlayerPref between 0 and 1.
				// Its green highlight reflects the stored value at the next rebuild, within a
				// second.
				int value = (PlayerPrefs.GetInt("DontLoadNearbyScenes", 0) != 0) ? 0 : 1;
				PlayerPrefs.SetInt(name, value);
			}, null, container_content);
			if (PlayerPrefs.GetInt("DontLoadNearbyScenes", 0) == 1) { b.image.SetImageColor(Color.green); }

			LUI_Core.instance.AddButton("debug", Position.topLeft, Position.topLeft, new Vector2(45, startY - index * spaceing), new Vector2(40, 20), delegate (object[] x) {	CBDebug.instance.debug = !CBDebug.instance.debug; }, null, container_content);

			index++;
			// "kill" toggles the Immortal buff, added for 9999 seconds, and is shown green while
			// the buff is present.
			b = LUI_Core.instance.AddButton("kill", Position.topLeft, Position.topLeft, new Vector2(5, startY - index * spaceing), new Vector2(30, 20), delegate (object[] x)
			{
				if (Player.instance.buffs.HasBuff(Buffs.BuffType.Immortal)) {
					Player.instance.buffs.RemoveBuffs(Buffs.BuffType.Immortal); 
				} else {
					Player.instance.buffs.AddBuff(Buffs.BuffType.Immortal, 9999f); 
				}
			}, null, container_content);
			if (Player.instance.buffs.HasBuff(Buffs.BuffType.Immortal)) { b.image.SetImageColor(Color.green); }

			b = LUI_Core.instance.AddButton("loot", Position.topLeft, Position.topLeft, new Vector2(35, startY - index * spaceing), new Vector2(30, 20), delegate (object[] x) {
				if (Player.instance.buffs.HasBuff(Buffs.BuffType.FullLoot)) {
					Player.instance.buffs.RemoveBuffs(Buffs.BuffType.FullLoot); 
				} else {
					Player.instance.buffs.AddBuff(Buffs.BuffType.FullLoot, 9999f); 
				}
			}, null, container_content);
			if (Player.instance.buffs.HasBuff(Buffs.BuffType.FullLoot)) { b.image.SetImageColor(Color.green); }
			b = LUI_Core.instance.AddButton("sell", Position.topLeft, Position.topLeft, new Vector2(65, startY - index * spaceing), new Vector2(30, 20), delegate (object[] x) { sellLoot = !sellLoot; }, null, container_content);
			if (sellLoot) { b.image.SetImageColor(Color.green); }

			index++;

			LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(25, startY - index * spaceing), new Vector2(400, 25), container_content, "XP Counters");
			index++;

			foreach (Counter counter in xpCounters)
			{

				// Only counters with a positive amount are listed, so cleared counters disappear
				// from the display but remain in xpCounters.
				if (counter.amount > 0)
				{
					string name = counter.GetText();
					// The counter object itself is the button argument, and ClearCounter matches
					// it by reference.
					LUI_Core.instance.AddButton("x", Position.topLeft, Position.topLeft, new Vector2(5, startY - index * spaceing), new Vector2(20, 20), ClearCounter, new object[] { counter }, container_content);
					LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(25, startY - index * spaceing), new Vector2(400, 25), container_content, counter.skillType.ToString() + " " + name);
					index++;
				}
			}

			LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(25, startY - index * spaceing), new Vector2(400, 25), container_content, "Loot counters");
			index++;
			foreach (Counter counter in lootCounters)
			{

				if (counter.amount > 0)
				{
					string name = counter.GetText();
					LUI_Core.instance.AddButton("x", Position.topLeft, Position.topLeft, new Vector2(5, startY - index * spaceing), new Vector2(20, 20), ClearCounter, new object[] { counter }, container_content);
					LUI_Image itemIcon = LUI_Core.instance.AddImage(UI_Inventory.instance.GetItemIcon(counter.itemId), Position.topLeft, Position.topLeft, new Vector2(25, startY - index * spaceing), new Vector2(20, 20), container_content);
                    // The ?? "" supplies empty hover text when the item name is null.
                    Utils.AddUIMouseHover(ItemHandler.instance.GetItem(counter.itemId).GetItemName() ?? "", itemIcon);
					LUI_Core.AddText(14, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(45, startY - index * spaceing), new Vector2(400, 25), container_content, name);
					index++;
				}
			}

		}

	}

    /// <summary>
    /// Returns the unformatted per-hour rate of the first counter for the skill, or "0" when that
    /// skill has no counter.
    /// </summary>
    internal string GetXpPerHour(SkillsHandler.SkillType skillType)
    {
		foreach (Counter counter in xpCounters)
		{
			if (counter.skillType == skillType)
			{
				float value = counter.GetValue();
				return value.ToString();
			}
		}
		return "0";
    }

    /// <summary>
    /// Zeroes time and amount but leaves the counter in its list. Both lists are searched because
    /// the argument does not say which one holds it.
    /// </summary>
    private void ClearCounter(object[] vars)
    {
		foreach (Counter counter in xpCounters)
		{

			if (counter.Equals((Counter)vars[0]))
			{
				counter.time = 0;
				counter.amount = 0;
			}
		}
		foreach (Counter counter in lootCounters)
		{

			if (counter.Equals((Counter)vars[0]))
			{
				counter.time = 0;
				counter.amount = 0;

			}
		}
	}

	/// <summary>
	/// Only the XP counters are removed; loot counters are kept.
	/// </summary>
	public void ClearCounters()
    {
		xpCounters.Clear();
	}

	void Update()
	{

	}


}
