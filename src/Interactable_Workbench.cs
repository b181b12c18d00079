/// <summary>
/// Registers itself with CraftingHandler on Start, opens the crafting window for workbenchId on
/// interaction, and adds one minimap icon on the first Update; workbench 5 instead starts talking
/// to NPC type 25 while quest 5 is below phase 3 and that NPC exists.
/// </summary>
public class Interactable_Workbench : Interactable
{
	public override void Start()
	{
		CraftingHandler.instance.workbenches.Add(this);
		base.Start();
	}

	public override bool Interact()
	{
		if (!UI_Inventory.instance.usingItem)
		{
			if (!this.CanInteract())
			{
				return false;
			}
			UI_Crafting.instance.Open(this.workbenchId, this);
		}
		return base.Interact();
	}

	public override bool CanInteract()
	{
		if (this.workbenchId == 5 && QuestHandler.instance.getQuestPhase(5) < 3)
		{
			NPC npcByTypeId = NPCHandler.instance.GetNpcByTypeId(25);
			if (npcByTypeId != null)
			{
				NPCHandler.instance.InteractWithNpc(npcByTypeId);
				return false;
			}
			base.CanInteract();
		}
		return base.CanInteract();
	}

	public override void Update()
	{
		base.Update();
		if (!this.lateStart)
		{
			this.lateStart = true;
			UI_Minimap.instance.AddMapIcon(base.transform, UI_Minimap.MapIconType.workbench, this.objectName);
		}
	}

	public int workbenchId;

	private bool lateStart;
}
