using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// This component tags a bank slot GameObject so that a drag drop can find its slot.
/// </summary>
public class UI_BankSlot : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{

	}

	// Update is called once per frame
	void Update()
	{

	}

	//id for the bank slot
	public int slotId;
}
