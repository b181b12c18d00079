/*
 * Wraps a spawned UI object's RectTransform with helpers for position, size, anchors, pivot,
 * stretching, rotation and per-frame easing. Positions live in two spaces: anchored positions are
 * relative to the anchors and pivot, while absolute positions are the transform's world position,
 * which equals screen pixels on a Screen Space - Overlay canvas. Several helpers set one space and
 * then adjust in the other. The Lerp and MoveTowards helpers take one step scaled by
 * Time.deltaTime, so they only reach their target when called every frame.
 */
using UnityEngine;
using LUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LUI {
	public class LUIRect : LUI_Element {

		/// <summary>
		/// Must be assigned before use; the getters, stretch, anchor, pivot, scale and size methods
		/// read it without a null check.
		/// </summary>
		public RectTransform rectTransform;
		
		public Vector2 GetPosition(){
			return rectTransform.anchoredPosition;
		}
		
		public Vector2 GetAbsolutePosition() {
			// Returns the world position with z dropped; compare with GetPosition, which is
			// anchor-relative.
			return spawnedObject.transform.position;
		}
		
		public void ResetPosition(){
			rectTransform.anchoredPosition = Vector2.zero;
		}

		public void DrawAtWorldPosition(Vector3 pos) {
			DrawAtWorldPosition(pos, Vector2.zero);
		}

		public void DrawAtWorldPosition(Vector3 pos, Vector2 offset){
			Camera cam = CBUI.instance.mainCamera;
			
			// A positive dot product between the camera's forward and the direction to pos means
			// pos is in front; without this test, WorldToScreenPoint also returns a mirrored
			// on-screen point for positions behind the camera.
			if(Vector3.Dot((pos - cam.transform.position).normalized, cam.transform.forward) > 0) {
				//pos is in front of the camera
				SetAbsolutePosition(RectTransformUtility.WorldToScreenPoint(cam, pos));
			}else{
				//pos is behind the camera, draw off-screen
				SetAbsolutePosition(-5000, 0);
			}

			//position offset
			if (offset != Vector2.zero) {
				// The offset is added after the absolute placement, so it is measured in anchored
				// units, not world units.
				SetPosition(GetPosition() + offset);
			}
		}

		public void SetStretch(float horMin, float horMax, float vertMin, float vertMax){
            SetHorizontalStretch(horMin, horMax);
			SetVerticalStretch(vertMin, vertMax);
		}

        public void SetStretch(float horMin, float horMax, float vertMin, float vertMax, float horOffsetLeft, float horOffsetRight, float vertOffsetTop, float vertOffsetBottom) {
            // Pivot and anchor are reset first so the stretch offsets below act as edge insets
            // from a known reference point.
            SetPivot(Position.topLeft);
            SetAnchor(Position.topLeft);
            SetPosition(0, 0);
            SetSize(0, 0);
            SetHorizontalStretch(horMin, horMax, horOffsetLeft, horOffsetRight);
            SetVerticalStretch(vertMin, vertMax, vertOffsetBottom, vertOffsetTop);
        }

        public void SetHorizontalStretch(float min, float max){
            // Anchored x is zeroed because it is measured from the anchors, and an old value would
            // shift the rect once the anchors change.
            SetPosition(0, GetPosition().y);
            rectTransform.anchorMin = new Vector2(min, rectTransform.anchorMin.y);
            rectTransform.anchorMax = new Vector2(max, rectTransform.anchorMax.y);
        }

        public void SetHorizontalStretch(float min, float max, float offsetX, float offsetY) {
            SetPosition(0, GetPosition().y);
            rectTransform.anchorMin = new Vector2(min, rectTransform.anchorMin.y);
            rectTransform.anchorMax = new Vector2(max, rectTransform.anchorMax.y);
            SetHorizontalStretchOffset(offsetX, offsetY);
        }

        public void SetHorizontalStretch()
        {
            SetHorizontalStretch(0, 1);
        }

        public void SetVerticalStretch()
        {
            SetVerticalStretch(0, 1);
        }

        public void SetVerticalStretch(float min, float max){
			rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, min);
			rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, max);
		}

		public void SetVerticalStretch(float min, float max, float offsetBottom, float offsetTop){
			rectTransform.anchorMin = new Vector2(rectTransform.anchorMin.x, min);
			rectTransform.anchorMax = new Vector2(rectTransform.anchorMax.x, max);
            // The arguments are swapped here to match SetVerticalStretchOffset, which takes the
            // top inset first.
            SetVerticalStretchOffset(offsetTop, offsetBottom);
		}

        public void SetVerticalStretchOffset(float upper, float lower){
            // With the pivot on the top edge, a y of -upper moves the top edge down by upper, and
            // a sizeDelta.y of -(upper+lower) shrinks the height so that the bottom edge sits
            // lower above the bottom anchor.
            rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, -upper);
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, -upper-lower);
        }
        public void SetHorizontalStretchOffset(float left, float right) {
            rectTransform.anchoredPosition = new Vector2(left, rectTransform.anchoredPosition.y);
            // Example: a parent 400 wide with anchors 0..1, left 10 and right 20 gives sizeDelta.x
            // -30, so the width is 370. With the pivot on the left edge, the rect spans 10 to 380,
            // which leaves 20 on the right.
            rectTransform.sizeDelta = new Vector2(-right-left, rectTransform.sizeDelta.y);
        }
		
		/// <summary>
		/// Set the Z rotation of the RectTransform
		/// </summary>
		/// <param name="rot">The amount of rotation in degrees</param>
		public void SetRotation(float rot){
			if(rectTransform != null)
				rectTransform.localRotation = Quaternion.Euler(0,0,-rot);
		}

		public void LerpRotation(float rot, float speed){
			if(spawnedObject != null)
				rectTransform.localRotation = Quaternion.Slerp(spawnedObject.transform.rotation, Quaternion.Euler(0,0,-rot), speed*Time.deltaTime);
		}

		public void LerpRotation(float rot){
			LerpRotation(rot, 5);
		}

		public void MoveTowards(Vector2 pos, float speed) {
			if (rectTransform != null) 
				rectTransform.anchoredPosition = Vector3.MoveTowards(rectTransform.anchoredPosition, pos, speed * Time.deltaTime);
		}

		public void LerpPosition(Vector2 pos) {
			if (spawnedObject != null)
				rectTransform.anchoredPosition = Vector3.Lerp(rectTransform.anchoredPosition, pos, 5 * Time.deltaTime);
		}

		public void LerpPosition(Vector2 pos, float speed) {
			if (spawnedObject != null)
				rectTransform.anchoredPosition = Vector3.Lerp(rectTransform.anchoredPosition, pos, speed * Time.deltaTime);
		}

		public void LerpSize(float x, float y) {
			LerpSize(new Vector2(x, y));
		}

		public void LerpSize(Vector2 size) {
			LerpSize(size, 10f);
		}

		public void LerpSize(Vector2 size, float speed) {
			// GetSize reads rect.size but SetSize writes sizeDelta; the two are equal only when
			// the anchors meet at one point, so use this on unstretched rects.
			SetSize(Vector2.Lerp(GetSize(), size, speed * Time.deltaTime));
		}

		/// <summary>
		/// Checks to see if the current RectTransform exceeds the boundaries of the canvas size, and resets accordingly.
		/// </summary>
		
		public void ClampRectToScreen(){
			// Silently does nothing if either the rect or the canvas rect is missing.
			if (rectTransform == null || CBUI.instance.canvasRect == null) return;

			float newX = rectTransform.anchoredPosition.x;
			float newY = rectTransform.anchoredPosition.y;
			Vector2 size = CBUI.instance.canvasRect.sizeDelta;
			
			// The limits assume a top-left anchored rect, where x grows rightward from 0 and y
			// grows downward as negative values.
			if(rectTransform.anchoredPosition.x < 0) newX = 0;
			if(rectTransform.anchoredPosition.y > 0) newY = 0;
			// The right and bottom checks run after the left and top ones and win when the rect is
			// larger than the canvas. Example: with a canvas 1920 wide, a rect 200 wide at x 1800
			// clamps to 1720, while a rect 2000 wide clamps to -80.
			if(rectTransform.anchoredPosition.x > size.x - rectTransform.sizeDelta.x) newX = size.x - rectTransform.sizeDelta.x;
			if(rectTransform.anchoredPosition.y < -size.y  + rectTransform.sizeDelta.y)  newY = -size.y + rectTransform.sizeDelta.y;

			SetPosition(newX, newY);
		}

		/// <summary>
		/// Sets the absolute position of the object. Useful for when the canvas is set to "Screen Space - Overlay"
		/// </summary>
		/// <param name="x">The x component of the absolute position.</param>
		/// <param name="y">The y component of the absolute position.</param>
		
		public void SetAbsolutePosition(float x, float y) {
			SetAbsolutePosition(new Vector2(x, y));
		}
		
		public void SetAbsolutePosition(Vector2 v){
			if(spawnedObject != null)
				spawnedObject.transform.position = v;
		}

		
		public void SetPosition(float x, float y){
			SetPosition(new Vector2(x, y));
		}
		
		public void SetPosition(Vector2 pos){
			if(rectTransform != null)
				rectTransform.anchoredPosition = pos;
		}

		
		public Vector2 GetSize(){
			return rectTransform.rect.size;
		}

		
		public Transform GetParentTransform(){
			return spawnedObject.transform;
		}

		
		public void SetAnchor(LUI_Core.Position pivot){
			// Both anchors are set to the same point, which removes any stretching on both axes.
			rectTransform.anchorMax = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMin = LUI_Core.GetPivot(pivot);
		}

		
		public void SetPivot(LUI_Core.Position pivot){
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
		}

		
		public void SetScale(float x, float y) {
			SetScale(new Vector2(x, y));
		}
		
		public void SetScale(Vector2 size){
			// Z scale is kept at 1 so that depth does not collapse to zero.
			rectTransform.localScale = new Vector3(size.x, size.y, 1);
		}

		
		public void SetSize(float x, float y){
			SetSize(new Vector2(x, y));
		}
		
		public void SetSize(Vector2 size){
			rectTransform.sizeDelta = size;
		}

		
		public void FollowCursor(){
			// Input.mousePosition is in screen pixels, so this lines up with the cursor only when
			// absolute position equals screen space.
			SetAbsolutePosition(Input.mousePosition);
		}

		public void FollowCursor(Vector2 offset){
			SetAbsolutePosition(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
			SetPosition(GetPosition() + offset);
		}
	}
}
