/*
 * Holds a single tab id on a GameObject for other scripts to read.
 */
using UnityEngine;

public class LUI_DragToAreaBankTab : MonoBehaviour
{
	public int tabId;
}
