/*
 * Extends LUIRect with a scrollable area whose content RectTransform can be sized, positioned and
 * emptied. Callers parent items under GetContentTransform, which creates a container on demand.
 * ClearContents destroys that container and replaces it, so everything parented under it is
 * removed at once.
 */
using UnityEngine;
using UnityEngine.UI;


namespace LUI{
	[System.Serializable]
	public class LUI_ScrollView : LUIRect {

		public RectTransform contentRectTransform;
		public GameObject GameObject;
		public LUI_Image image_background;
		public LUI_Image image_handle;
		public LUI_Image image_scrollbar;
		public LUIRect contentContainer;
		public LUI_Image image_viewport;
		internal NoDragScrollView scrollView;
		internal RectTransform ContentRectTransform;

		public void ResetView() {
			SetContentPosition(Vector2.zero);
		}

		public void SetContentSize(Vector2 size){
			contentRectTransform.sizeDelta = size;
		}

		public void SetContentPosition(Vector2 pos){
			contentRectTransform.anchoredPosition = pos;
		}

		public Vector2 GetContentPosition() {
			return contentRectTransform.anchoredPosition;
		}

		public Vector2 GetContentSize() {
			// The width is the view's width minus 20; the height is the content's own sizeDelta
			// height.
			return new Vector2(GetSize().x - 20f, contentRectTransform.sizeDelta.y);
		}

		public void SetContentHeight(float h){
			contentRectTransform.sizeDelta = new Vector2(contentRectTransform.sizeDelta.x, h);
		}

		/// <summary>
		/// Destroys the content container and creates a new one. Useful for updating the screen's text.
		/// </summary>
		public void ClearContents(){
			if (contentContainer != null) 
				contentContainer.Destroy();
			
			// A fresh container is created right away, so GetContentTransform keeps working after
			// a clear.
			contentContainer = LUI_Core.instance.AddEmptyContainer("ContentContainer", contentRectTransform.transform);
		}

		public Transform GetContentTransform(){
			if(contentContainer == null) contentContainer = LUI_Core.instance.AddEmptyContainer("ContentContainer", contentRectTransform.transform);
			return contentContainer.GetParentTransform();
		}

	}

	
}
