/*
 * Base class for a panel in the bottom-right tab area. SetupUI builds a titled container inside
 * the shared tab background and registers the panel with UI_BottomRightTabs. Each Activate
 * rebuilds a scroll view and then calls Draw, which subclasses override to fill it.
 */
using UnityEngine;
using LUI;

public class UI_BottomRightTab : MonoBehaviour {
	public string tabName = "";
	public LUIRect container_tab;
	public bool active;

	LUIRect container;
	public LUI_ScrollView scrollView;
	public LUI_Text text_tabTitle;
	public virtual void SetupUI() {
		if(tabName == "") {
			tabName = "TabName missing";
			Debug.Log("TabName missing, plz set in override SetupUI");
		}
		// Needs UI_BottomRightTabs.SetupUI to have run first, since the container is parented
		// inside its tab background.
		container = LUI_Core.instance.AddEmptyContainer("UI/" + tabName, UI_BottomRightTabs.instance.image_tabBackground.GetParentTransform());

		LUI_Core.instance.AddImage(111, Position.topLeft, Position.topLeft, Vector2.zero, new Vector2(250, 45), container.GetParentTransform()).SetImageColor(Color.cyan);
		text_tabTitle = LUI_Core.AddText(23, TextAnchor.MiddleCenter, Position.topMiddle, Position.topMiddle, Vector2.zero, new Vector2(300, 45), container.GetParentTransform(), tabName);

		UI_BottomRightTabs.instance.tabs.Add(this);
	}
	public virtual void Activate() {
		UI_BottomRightTabs.instance.ActivateTab();
		active = true;
		if(container != null) {
			container.SetActive(active);
		}

		if(container_tab != null) {
			container_tab.Destroy();
		}
		// container must already exist from SetupUI; the old content is destroyed so each
		// activation redraws from scratch.
		container_tab = LUI_Core.instance.AddEmptyContainer(tabName, container.GetParentTransform());


		scrollView = LUI_Core.instance.AddScrollView(null, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(0, 0), container_tab.GetParentTransform());
		scrollView.SetStretch(0, 1, 0, 1, 5, 5, 42, 0);
		scrollView.SetContentHeight(375);
		Draw();

	}
	public virtual void Deactivate() {
		// This also hides the shared background, so opening another tab has to show it again.
		UI_BottomRightTabs.instance.DeactivateTab();
		active = false;
		if(container != null) {
			container.SetActive(active);
		}
	}
	public virtual void Draw() {
		LUI_Core.AddText(18, TextAnchor.MiddleLeft, Position.topLeft, Position.topLeft, new Vector2(0, 0), new Vector2(185, 40), scrollView.GetContentTransform(), "poop");
	}

	public virtual void Toggle() {
		// Flips active first; Activate or Deactivate then sets it to the same value.
		active = !active;
		if(active) {
			Activate();
		}
		else {
			Deactivate();
		}
	}


}
