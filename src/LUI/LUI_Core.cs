/*
 * Builds Unity UI hierarchies from code. Each Add method creates a GameObject with a RectTransform
 * and parents it under a Transform, an LUIRect, or the main canvas. It then applies pivot, anchor,
 * position and size through GetPivot and returns a wrapper that holds the spawned object and its
 * components. Composite widgets (scroll view, input field, slider, button, toggle) are put
 * together from AddImage, AddText and AddEmptyContainer. Setup must run first, because every
 * parent fallback and AddText read CBUI.instance.canvas, and the image builders call
 * LUI_TextureLoader.instance, whose component Setup adds to the persistent canvas.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LUI
{
	public partial class LUI_Core : MonoBehaviour
	{
		/// <summary>
		/// Stores this component in the static field; AddScrollView reaches AddEmptyContainer
		/// through that field, so a later LUI_Core waking up replaces the reference used by every
		/// scroll view built afterwards.
		/// </summary>
		private void Awake()
		{
			LUI_Core.instance = this;
		}

		public LUIRect AddContainer(string containerName, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parentObject)
		{
			LUIRect lUIRect = new LUIRect();
			GameObject gameObject = new GameObject(containerName ?? "");
			lUIRect.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			Transform parentTransformFromObject = LUI_Core.GetParentTransformFromObject(parentObject);
			// The helper already falls back to the canvas for null or unsupported parents, so this
			// else branch only runs when the resolved Transform compares equal to null under
			// Unity's object equality.
			if (parentTransformFromObject != null)
			{
				rectTransform.transform.SetParent(parentTransformFromObject);
			}
			else
			{
				rectTransform.transform.SetParent(CBUI.instance.canvas.transform);
			}
			// SetParent keeps the world position by default, so the local position is reset after
			// parenting; anchoredPosition below then sets the final placement.
			rectTransform.localPosition = Vector3.zero;
			lUIRect.rectTransform = rectTransform;
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			// Offsets are zeroed before anchoredPosition and sizeDelta are applied. Because
			// anchorMin equals anchorMax (a point anchor), sizeDelta becomes the real width and
			// height. Example: topLeft pivot and anchor, pos (10,-20), size (200,50) gives a
			// 200x50 rect whose top-left corner sits 10 right of and 20 below the parent's
			// top-left corner.
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = size;
			// Scale is reset because parenting with world position kept compensates for the
			// parent's scale, which the CanvasScaler changes with screen size.
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			return lUIRect;
		}

		public LUIRect AddContainer(string containerName, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size)
		{
			// A null parent resolves to the main canvas.
			return this.AddContainer(containerName, pivot, anchor, pos, size, null);
		}

		public LUIRect AddEmptyContainer(string v)
		{
			return this.AddEmptyContainer(v, null);
		}

		/// <summary>
		/// Creates a rect that fills its parent exactly: anchors span 0..1 on both axes and
		/// sizeDelta is zero, so the rect's edges follow the parent's edges whatever the parent's
		/// size.
		/// </summary>
		public LUIRect AddEmptyContainer(string v, object parent)
		{
			LUIRect lUIRect = new LUIRect();
			lUIRect.spawnedObject = new GameObject();
			lUIRect.spawnedObject.name = (v ?? "");
			RectTransform rectTransform = lUIRect.spawnedObject.AddComponent<RectTransform>();
			lUIRect.rectTransform = rectTransform;
			lUIRect.rectTransform.localPosition = Vector3.zero;
			if (parent != null)
			{
				// A non-null parent that is neither a Transform nor an LUIRect still ends up on
				// the canvas, through the helper's fallback.
				lUIRect.spawnedObject.transform.SetParent(LUI_Core.GetParentTransformFromObject(parent));
			}
			else
			{
				lUIRect.spawnedObject.transform.SetParent(CBUI.instance.canvas.transform);
			}
			rectTransform.anchorMin = new Vector2(0f, 0f);
			rectTransform.anchorMax = new Vector2(1f, 1f);
			rectTransform.sizeDelta = new Vector2(0f, 0f);
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			rectTransform.anchoredPosition = new Vector2(0f, 0f);
			return lUIRect;
		}

		public LUI_ScrollView AddScrollView(object backgroundIcon, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 windowSize, object parentObject)
		{
			// The content height defaults to the window height, so nothing scrolls until the
			// content is resized. Example: window (400,300) yields content (380,300).
			return this.AddScrollView(backgroundIcon, pivot, anchor, pos, windowSize, new Vector2(windowSize.x - 20f, windowSize.y), parentObject);
		}

		public LUI_ScrollView AddScrollView(object backgroundIcon, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 windowSize, int contentHeight, object parentObject)
		{
			// The integer content height is converted to float and used as the content's vertical
			// size, so the area can be taller than the window.
			return this.AddScrollView(backgroundIcon, pivot, anchor, pos, windowSize, new Vector2(windowSize.x - 20f, (float)contentHeight), parentObject);
		}

		public LUI_ScrollView AddScrollView(LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 windowSize, object parentObject)
		{
			// Uses the default background texture key for the scroll view's background image.
			return this.AddScrollView("ScrollView/Background", pivot, anchor, pos, windowSize, new Vector2(windowSize.x - 20f, windowSize.y), parentObject);
		}

		public LUI_ScrollView AddScrollView(object backgroundIcon, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 windowSize, Vector2 contentSize, object parentObject)
		{
			// Assembles a vertical scroll view with this hierarchy: Scroll View
			// (NoDragScrollView), then background image, then Viewport (masked image) containing
			// Content and its stretched ContentContainer, then Scrollbar containing Sliding Area
			// and Handle. The background is created first so that, as the earliest sibling, it
			// draws behind the viewport and the scrollbar.
			LUI_ScrollView lUI_ScrollView = new LUI_ScrollView();
			GameObject gameObject = new GameObject("Scroll View");
			lUI_ScrollView.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			lUI_ScrollView.rectTransform = rectTransform;
			NoDragScrollView noDragScrollView = gameObject.AddComponent<NoDragScrollView>();
			// The view scrolls vertically only, with no inertia and clamped movement, so it stops
			// exactly at the ends. With a sensitivity of 100, each wheel step moves the content
			// 100 units.
			noDragScrollView.horizontal = false;
			noDragScrollView.vertical = true;
			lUI_ScrollView.scrollView = noDragScrollView;
			noDragScrollView.inertia = false;
			noDragScrollView.scrollSensitivity = 100f;
			noDragScrollView.movementType = ScrollRect.MovementType.Clamped;
			noDragScrollView.verticalScrollbarVisibility = ScrollRect.ScrollbarVisibility.AutoHide;
			lUI_ScrollView.image_background = this.AddImage(backgroundIcon, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, Vector2.zero, Vector2.zero, lUI_ScrollView.rectTransform);
			lUI_ScrollView.image_background.SetStretch(0f, 1f, 0f, 1f);
			// A raycastable background lets wheel events over empty parts of the window reach the
			// scroll rect.
			lUI_ScrollView.image_background.image.raycastTarget = true;
			Transform parentTransformFromObject = LUI_Core.GetParentTransformFromObject(parentObject);
			if (parentTransformFromObject != null)
			{
				rectTransform.transform.SetParent(parentTransformFromObject);
			}
			else
			{
				// Assigning .parent is equivalent to SetParent with the world position kept, so
				// the position and scale resets below are still needed.
				rectTransform.transform.parent = CBUI.instance.canvas.transform;
			}
			lUI_ScrollView.rectTransform.localPosition = Vector3.zero;
			lUI_ScrollView.rectTransform.localScale = new Vector3(1f, 1f, 1f);
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = windowSize;
			// The viewport is a child of the scroll view and stretches over it. Its Mask clips the
			// content to the viewport's rect.
			lUI_ScrollView.image_viewport = this.AddImage("Common/DefaultWindowBackground", LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, new Vector2(0f, 0f), new Vector2(0f, 0f), noDragScrollView.transform);
			lUI_ScrollView.image_viewport.SetHorizontalStretch(0f, 1f);
			lUI_ScrollView.image_viewport.SetVerticalStretch(0f, 1f, 2f, 2f);
			Mask mask = lUI_ScrollView.image_viewport.AddMask();
			lUI_ScrollView.image_viewport.image.gameObject.name = "Viewport";
			// With showMaskGraphic off, the viewport's image is not drawn but still defines the
			// clipping area.
			mask.showMaskGraphic = false;
			mask.enabled = false;
			mask.enabled = true;
			// The hidden viewport image stays a raycast target so drags and wheel events over the
			// content area are caught.
			lUI_ScrollView.image_viewport.image.raycastTarget = true;
			GameObject gameObject2 = new GameObject("Content");
			// Content is parented to the transform the viewport exposes through
			// GetParentTransform, and it becomes the ScrollRect's content.
			gameObject2.transform.parent = lUI_ScrollView.image_viewport.GetParentTransform();
			RectTransform rectTransform2 = gameObject2.AddComponent<RectTransform>();
			rectTransform2.localPosition = Vector3.zero;
			noDragScrollView.content = rectTransform2;
			lUI_ScrollView.contentRectTransform = rectTransform2;
			// The anchors span the viewport's top edge, the pivot is topLeft and sizeDelta.x is
			// -20, so offsetMin.x is 0 and offsetMax.x is -20. The content sits flush left and
			// ends 20 units before the right edge, where the scrollbar is. Only contentSize.y sets
			// the height, and the content grows downward from the top.
			rectTransform2.sizeDelta = new Vector2(-20f, contentSize.y);
			rectTransform2.pivot = LUI_Core.GetPivot(LUI_Core.Position.topLeft);
			rectTransform2.anchorMin = new Vector2(0f, 1f);
			rectTransform2.anchorMax = new Vector2(1f, 1f);
			rectTransform2.anchoredPosition = Vector2.zero;
			gameObject2.transform.localScale = new Vector3(1f, 1f, 1f);
			// Goes through the static instance, so Awake must already have run on some LUI_Core,
			// even when this method is called on another reference.
			lUI_ScrollView.contentContainer = LUI_Core.instance.AddEmptyContainer("ContentContainer", rectTransform2.transform);
			// The scrollbar image is 10 wide, anchored top-right and moved 5 units inward. It is a
			// raycast target so it can be dragged.
			lUI_ScrollView.image_scrollbar = this.AddImage("ScrollView/ScrollBar", LUI_Core.Position.topRight, LUI_Core.Position.topRight, new Vector2(-5f, 0f), new Vector2(10f, 0f), gameObject.transform, true);
			lUI_ScrollView.image_scrollbar.SetVerticalStretch(0f, 1f, 10f, 10f);
			Scrollbar scrollbar = lUI_ScrollView.image_scrollbar.spawnedObject.AddComponent<Scrollbar>();
			// Linking it as verticalScrollbar lets the ScrollRect drive the scrollbar's size and
			// value. With AutoHide, the bar is hidden whenever the content fits inside the
			// viewport.
			noDragScrollView.verticalScrollbar = scrollbar;
			lUI_ScrollView.image_scrollbar.spawnedObject.name = "Scrollbar";
			// The sliding area fills the scrollbar. The Scrollbar rewrites the Handle's anchors
			// inside this area from its size and value, so the centered zero-size anchors set
			// below are only starting values.
			GameObject gameObject3 = new GameObject("Sliding Area");
			gameObject3.transform.parent = lUI_ScrollView.image_scrollbar.GetParentTransform();
			RectTransform rectTransform3 = gameObject3.AddComponent<RectTransform>();
			rectTransform3.localPosition = Vector3.zero;
			rectTransform3.anchorMin = new Vector2(0f, 0f);
			rectTransform3.anchorMax = new Vector2(1f, 1f);
			rectTransform3.anchoredPosition = new Vector2(0f, 0f);
			rectTransform3.sizeDelta = new Vector2(0f, 0f);
			gameObject3.transform.localScale = new Vector3(1f, 1f, 1f);
			GameObject gameObject4 = new GameObject("Handle");
			gameObject4.transform.parent = gameObject3.transform;
			RectTransform rectTransform4 = gameObject4.AddComponent<RectTransform>();
			rectTransform4.localPosition = Vector3.zero;
			scrollbar.handleRect = rectTransform4;
			// BottomToTop matches the ScrollRect's vertical normalized position, where 1 is the
			// top of the content.
			scrollbar.direction = Scrollbar.Direction.BottomToTop;
			rectTransform4.anchorMin = new Vector2(0.5f, 0.5f);
			rectTransform4.anchorMax = new Vector2(0.5f, 0.5f);
			rectTransform4.anchoredPosition = new Vector2(0f, 0f);
			rectTransform4.sizeDelta = new Vector2(0f, 0f);
			gameObject4.transform.localScale = new Vector3(1f, 1f, 1f);
			// The visible handle graphic is a stretched child of the handle rect, so it follows
			// the rect when the Scrollbar resizes it.
			lUI_ScrollView.image_handle = this.AddImage("ScrollView/Handle", LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, Vector2.zero, Vector2.zero, scrollbar.handleRect);
			lUI_ScrollView.image_handle.SetHorizontalStretch(0f, 1f);
			lUI_ScrollView.image_handle.SetVerticalStretch(0f, 1f);
			return lUI_ScrollView;
		}

		public void Setup()
		{
			// Rebuilds the UI when it has never been set up or when the scene canvas has been
			// lost. The scene canvas is not marked DontDestroyOnLoad, so after a scene load it
			// compares equal to null and is created again.
			if (!CBUI.instance.setup || CBUI.instance.canvas == null)
			{
				CBUI.instance.setup = true;
				// A new EventSystem with a StandaloneInputModule is created only when none exists,
				// so UI input works without adding a second one.
				if (UnityEngine.Object.FindObjectOfType<EventSystem>() == null)
				{
					GameObject gameObject = new GameObject("EventSystem", new Type[]
					{
						typeof(EventSystem)
					});
					gameObject.AddComponent<StandaloneInputModule>();
				}
				GameObject gameObject2 = new GameObject("Canvas");
				gameObject2.transform.localScale = new Vector3(1f, 1f, 1f);
				CBUI.instance.canvas = gameObject2.AddComponent<Canvas>();
				CBUI.instance.canvasRect = gameObject2.GetComponent<RectTransform>();
				gameObject2.AddComponent<GraphicRaycaster>();
				CanvasScaler canvasScaler = gameObject2.AddComponent<CanvasScaler>();
				gameObject2.AddComponent<LUI_RayCaster>();
				gameObject2.AddComponent<LUI_NavigationManager>();
				// The LUI_RayCaster is given the canvas's GraphicRaycaster to work with.
				gameObject2.GetComponent<LUI_RayCaster>().m_Raycaster = gameObject2.GetComponent<GraphicRaycaster>();
				// Scales with screen size against 1920x1080, leaning toward height at 0.8.
				// Example: at 1280x720 both ratios are 2/3, so the scale is about 0.667. At
				// 2560x1080 the scale is 2^(0.2·log2(1.333)), about 1.06.
				canvasScaler.matchWidthOrHeight = 0.8f;
				canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
				canvasScaler.referenceResolution = new Vector2(1920f, 1080f);
				CBUI.instance.canvas.renderMode = CBUI.instance.renderMode;
				// In ScreenSpaceCamera mode the canvas is placed one unit in front of Camera.main.
				if (CBUI.instance.renderMode == RenderMode.ScreenSpaceCamera)
				{
					CBUI.instance.canvas.worldCamera = Camera.main;
					CBUI.instance.canvas.planeDistance = 1f;
				}
				// The persistent canvas is built only once and survives scene loads. It carries
				// the texture loader and the drag handler, so they outlive the scene canvas.
				if (CBUI.instance.dontDestroyCanvas == null)
				{
					gameObject2 = new GameObject("DontDestroyCanvas");
					UnityEngine.Object.DontDestroyOnLoad(gameObject2);
					CBUI.instance.dontDestroyCanvas = gameObject2.AddComponent<Canvas>();
					CBUI.instance.dontDestroyCanvasRect = gameObject2.GetComponent<RectTransform>();
					gameObject2.AddComponent<GraphicRaycaster>();
					CanvasScaler canvasScaler2 = gameObject2.AddComponent<CanvasScaler>();
					gameObject2.AddComponent<LUI_TextureLoader>();
					gameObject2.AddComponent<LUI_DragHandler>();
					canvasScaler2.matchWidthOrHeight = 0.8f;
					canvasScaler2.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
					canvasScaler2.referenceResolution = new Vector2(1920f, 1080f);
					CBUI.instance.dontDestroyCanvas.renderMode = CBUI.instance.renderMode;
					if (CBUI.instance.renderMode == RenderMode.ScreenSpaceCamera)
					{
						CBUI.instance.dontDestroyCanvas.worldCamera = Camera.main;
						CBUI.instance.dontDestroyCanvas.planeDistance = 1f;
					}
				}
			}
		}

		public LUI_InputField AddInputField(LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent, TextAnchor textAlignment)
		{
			// Defaults to the standard input-field background texture and the Standard content
			// type.
			return this.AddInputField("InputField/bg", pivot, anchor, pos, size, parent, textAlignment, InputField.ContentType.Standard);
		}

		public LUI_InputField AddInputField(object frontImage, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent, TextAnchor textAlignment)
		{
			return this.AddInputField(frontImage, pivot, anchor, pos, size, parent, textAlignment, InputField.ContentType.Standard);
		}

		public LUI_InputField AddInputField(object frontImage, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent, TextAnchor textAlignment, InputField.ContentType type)
		{
			// Builds the InputField with its text child first. The text rect is stretched with
			// 5-unit insets and overflows vertically, so lines past the height are not cut off.
			LUI_InputField lUI_InputField = new LUI_InputField();
			GameObject gameObject = new GameObject("InputField");
			InputField inputField = gameObject.AddComponent<InputField>();
			lUI_InputField.inputField = inputField;
			inputField.caretWidth = 2;
			inputField.contentType = type;
			lUI_InputField.text = LUI_Core.AddText(CBUI.instance.defaultFontSize, textAlignment, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, Vector2.zero, new Vector2(size.x - 10f, size.y - 10f), gameObject.transform, "");
			lUI_InputField.text.SetVerticalOverflow(VerticalWrapMode.Overflow);
			lUI_InputField.text.SetHorizontalStretch(0f, 1f, 5f, 5f);
			lUI_InputField.text.SetVerticalStretch(0f, 1f, 5f, 5f);
			// The InputField edits and shows its value through this Text component.
			inputField.textComponent = lUI_InputField.text.text;
			lUI_InputField.spawnedObject = gameObject;
			// Adding the Image, which is a Graphic, gives the object a RectTransform; GetComponent
			// below relies on that.
			Image image = gameObject.AddComponent<Image>();
			image.type = Image.Type.Sliced;
			LUI_TextureLoader.instance.LoadTexture(image, frontImage);
			RectTransform component = gameObject.GetComponent<RectTransform>();
			// A null parent goes to the main canvas; any other object is resolved through the
			// helper.
			if (parent != null)
			{
				component.transform.SetParent(LUI_Core.GetParentTransformFromObject(parent));
			}
			else
			{
				component.transform.parent = CBUI.instance.canvas.transform;
			}
			lUI_InputField.rectTransform = component;
			component.pivot = LUI_Core.GetPivot(pivot);
			component.anchorMax = LUI_Core.GetPivot(anchor);
			component.anchorMin = LUI_Core.GetPivot(anchor);
			component.offsetMax = Vector2.zero;
			component.offsetMin = Vector2.zero;
			component.anchoredPosition = pos;
			component.sizeDelta = size;
			component.localScale = new Vector3(1f, 1f, 1f);
			return lUI_InputField;
		}

		public LUI_Slider AddSlider(string slidertext, float minValue, float maxValue, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Transform parent)
		{
			// Uses the default background and handle textures with a 200x20 slider.
			return this.AddSlider("Slider/SliderBackground", "Slider/SliderHandle", slidertext, minValue, maxValue, pivot, anchor, pos, new Vector2(200f, 20f), parent);
		}

		public LUI_Slider AddSlider(string slidertext, float minValue, float maxValue, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, Transform parent)
		{
			return this.AddSlider("Slider/SliderBackground", "Slider/SliderHandle", slidertext, minValue, maxValue, pivot, anchor, pos, size, parent);
		}

		/// <summary>
		/// Builds a left-to-right Slider with a background track, a handle slide area and a handle.
		/// Unlike the other builders, the parent must already be a Transform; null means the main
		/// canvas.
		/// </summary>
		public LUI_Slider AddSlider(object backgroundTextureId, object handleTextureId, string slidertext, float minValue, float maxValue, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, Transform parent)
		{
			LUI_Slider lUI_Slider = new LUI_Slider();
			GameObject gameObject = new GameObject("Slider");
			lUI_Slider.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			rectTransform.localPosition = Vector3.zero;
			if (parent != null)
			{
				rectTransform.transform.SetParent(parent);
			}
			else
			{
				rectTransform.transform.SetParent(CBUI.instance.canvas.transform);
			}
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = size;
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			Slider slider = gameObject.AddComponent<Slider>();
			slider.direction = Slider.Direction.LeftToRight;
			slider.minValue = minValue;
			slider.maxValue = maxValue;
			lUI_Slider.slider = slider;
			// The label sits 30 units above the slider's top-left corner in a 260x30 box, wider
			// than the default 200-unit slider.
			lUI_Slider.text = LUI_Core.AddText(18, TextAnchor.MiddleCenter, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, new Vector2(0f, 30f), new Vector2(260f, 30f), gameObject.transform, slidertext ?? "");
			LUI_Image lUI_Image = this.AddImage(backgroundTextureId, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, Vector2.zero, Vector2.zero, gameObject.transform);
			lUI_Image.SetHorizontalStretch(0f, 1f);
			lUI_Image.SetVerticalStretch(0f, 1f);
			// The raycastable track receives pointer events, which bubble up to the Slider on its
			// parent, so clicking anywhere on the track moves the value.
			lUI_Image.image.raycastTarget = true;
			GameObject gameObject2 = new GameObject("Handle slide area");
			gameObject2.transform.SetParent(gameObject.transform);
			RectTransform rectTransform2 = gameObject2.AddComponent<RectTransform>();
			rectTransform2.anchorMax = new Vector2(1f, 1f);
			rectTransform2.anchorMin = new Vector2(0f, 0f);
			rectTransform2.pivot = new Vector2(0.5f, 0.5f);
			// The slide area stretches over the slider with sizeDelta.x -20 and a centered pivot,
			// so it is inset 10 units on each side. This keeps the handle within the track at the
			// minimum and maximum values.
			rectTransform2.sizeDelta = new Vector2(-20f, 0f);
			rectTransform2.localPosition = Vector3.zero;
			rectTransform2.localScale = new Vector3(1f, 1f, 1f);
			rectTransform2.anchoredPosition = new Vector2(0f, 0f);
			GameObject gameObject3 = new GameObject("Handle");
			Image image = gameObject3.AddComponent<Image>();
			image.type = Image.Type.Sliced;
			gameObject3.transform.SetParent(gameObject2.transform);
			RectTransform component = gameObject3.GetComponent<RectTransform>();
			component.anchorMax = new Vector2(1f, 1f);
			component.anchorMin = new Vector2(0f, 0f);
			component.pivot = new Vector2(0.5f, 0.5f);
			// The Slider rewrites the handle's anchors from its value; sizeDelta.x 10 keeps the
			// handle 10 units wide.
			component.sizeDelta = new Vector2(10f, 0f);
			component.anchoredPosition = new Vector2(0f, 0f);
			component.localScale = new Vector3(1f, 1f, 1f);
			slider.handleRect = component;
			LUI_TextureLoader.instance.LoadTexture(image, handleTextureId);
			return lUI_Slider;
		}

		/// <summary>
		/// Turns a parent argument into a Transform. A Transform, including a RectTransform, is
		/// used directly, and an LUIRect gives its GetParentTransform. Null or any other type, such
		/// as a GameObject, silently falls back to the main canvas, so the canvas must exist.
		/// </summary>
		private static Transform GetParentTransformFromObject(object parentObject)
		{
			if (parentObject != null)
			{
				if (parentObject is Transform)
				{
					return (Transform)parentObject;
				}
				if (parentObject is LUIRect)
				{
					return ((LUIRect)parentObject).GetParentTransform();
				}
			}
			return CBUI.instance.canvas.transform;
		}

		public LUI_Button AddButton(string buttonText, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, Action<object[]> action, object[] eventVariables = null, object parent = null)
		{
			// Uses the default button texture and sound id 12.
			return this.AddButton("DefaultUI/Button", buttonText, 12, pivot, anchor, pos, size, action, eventVariables, parent);
		}

		public LUI_Button AddButton(object imageTextureId, string buttonText, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, Action<object[]> action, object[] eventVariables = null, object container = null)
		{
			return this.AddButton(imageTextureId, buttonText, 12, pivot, anchor, pos, size, action, eventVariables, container);
		}

		public LUI_Button AddButton(object imageTextureId, string buttonText, int soundId, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, Action<object[]> action, object[] eventVariables, object parentObject)
		{
			LUI_Button lUI_Button = new LUI_Button();
			// The object name appends buttonText, so a null text gives just "Button ".
			GameObject gameObject = new GameObject("Button " + buttonText);
			lUI_Button.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			Transform parentTransformFromObject = LUI_Core.GetParentTransformFromObject(parentObject);
			// The stretched image is created as a raycastable child, so it is what gets clicked.
			// The Button tints it as its targetGraphic.
			lUI_Button.image = this.AddImage(imageTextureId, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, Vector2.zero, Vector2.zero, rectTransform, true);
			lUI_Button.image.SetHorizontalStretch(0f, 1f);
			lUI_Button.image.SetVerticalStretch(0f, 1f);
			Button button = gameObject.AddComponent<Button>();
			button.targetGraphic = lUI_Button.image.image;
			lUI_Button.button = button;
			lUI_Button.rectTransform = rectTransform;
			if (parentTransformFromObject != null)
			{
				rectTransform.transform.SetParent(parentTransformFromObject);
			}
			else
			{
				rectTransform.transform.SetParent(CBUI.instance.canvas.transform);
			}
			rectTransform.localPosition = Vector3.zero;
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = size;
			lUI_Button.soundId = soundId;
			// Fields not set here keep their struct default of zero. For example, fadeDuration is
			// 0, so tint changes happen instantly.
			button.colors = new ColorBlock
			{
				highlightedColor = new Color(0.85f, 0.85f, 0.85f, 0.85f),
				pressedColor = new Color(0.5f, 0.5f, 0.5f, 0.5f),
				normalColor = new Color(1f, 1f, 1f),
				colorMultiplier = 1f
			};
			lUI_Button.text = LUI_Core.AddText(14, TextAnchor.MiddleCenter, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, Vector2.zero, Vector2.zero, gameObject.transform, buttonText);
			lUI_Button.text.SetHorizontalOverflow(HorizontalWrapMode.Overflow);
			lUI_Button.text.SetVerticalOverflow(VerticalWrapMode.Overflow);
			// Each colour channel of the default font colour is raised by 20/255 for button
			// labels. Example: red 0.2 becomes about 0.278.
			lUI_Button.text.SetTextColor(new Color(CBUI.instance.defaultFontColor.r + 20f / 255f, CBUI.instance.defaultFontColor.g + 20f / 255f, CBUI.instance.defaultFontColor.b + 20f / 255f, 1f));
			lUI_Button.text.SetStretch(0f, 1f, 0f, 1f, 5f, 5f, 0f, 0f);
			// The click trigger sits on the image, which is the raycast target. PlaySound receives
			// the sound id boxed as vars[0], and the caller's action receives eventVariables.
			LUI_EventTrigger_MouseClick lUI_EventTrigger_MouseClick = lUI_Button.image.spawnedObject.AddComponent<LUI_EventTrigger_MouseClick>();
			Action<object[]> soundAction = new Action<object[]>(this.PlaySound);
			lUI_EventTrigger_MouseClick.soundAction = soundAction;
			lUI_EventTrigger_MouseClick.soundActionVars = new object[]
			{
				soundId
			};
			Action<object[]> pointerDownAction = action;
			lUI_EventTrigger_MouseClick.pointerDownAction = pointerDownAction;
			lUI_EventTrigger_MouseClick.pointerDownVars = eventVariables;
			lUI_Button.clickAction = lUI_EventTrigger_MouseClick;
			// The navigation item on the button root is linked to the Button, its image and the
			// click trigger.
			lUI_Button.navItem = gameObject.AddComponent<LUI_NavItem>();
			lUI_Button.navItem.Setup(button, lUI_Button.image.image, lUI_EventTrigger_MouseClick);
			return lUI_Button;
		}

		public LUI_ToggleButton AddToggleButton(string toggleText, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Transform parent, Action<object[]> action)
		{
			// Uses the default toggle background and tick textures.
			return this.AddToggleButton(toggleText, "DefaultUI/ToggleButtonBg", "DefaultUI/ToggleButtonTick", pivot, anchor, pos, parent, action);
		}

		public LUI_ToggleButton AddToggleButton(string toggleText, object background, object tick, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Transform parent, Action<object[]> action)
		{
			LUI_ToggleButton lUI_ToggleButton = new LUI_ToggleButton();
			// The 20x20 box is placed 25 units below pos, and the label is placed 25 units above
			// the box. Example with topLeft pivot and anchor: pos (100,-50) puts the box at
			// (100,-75) and the label's top-left back at y -50.
			LUI_Image lUI_Image = this.AddImage(background, pivot, anchor, pos - new Vector2(0f, 25f), new Vector2(20f, 20f), LUI_Core.GetParentTransformFromObject(parent));
			lUI_ToggleButton.spawnedObject = lUI_Image.spawnedObject;
			LUI_Core.AddText(18, TextAnchor.MiddleLeft, LUI_Core.Position.topLeft, LUI_Core.Position.topLeft, new Vector2(0f, 25f), new Vector2(1000f, 25f), lUI_Image, toggleText);
			lUI_ToggleButton.toggleImage = this.AddImage(tick, LUI_Core.Position.center, LUI_Core.Position.center, Vector2.zero, new Vector2(21f, 21f), lUI_Image);
			// The tick starts hidden. This method never flips it; the click action receives the
			// LUI_ToggleButton as vars[0] to do so.
			lUI_ToggleButton.toggleImage.SetActive(false);
			lUI_Image.AddClickDown(action, new object[]
			{
				lUI_ToggleButton
			});
			return lUI_ToggleButton;
		}

		public LUI_Image AddImage(object frontImage, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size)
		{
			return this.AddImage(frontImage, pivot, anchor, pos, size, null);
		}

		public LUI_Image AddImage(object frontImage, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent)
		{
			return this.AddImage(frontImage, pivot, anchor, pos, size, parent, false);
		}

		public LUI_Image AddImage(object frontImage, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parentObject, bool raycast)
		{
			LUI_Image lUI_Image = new LUI_Image();
			// The object name uses the texture key's ToString; a null key gives "Image ".
			GameObject gameObject = new GameObject("Image " + ((frontImage != null) ? frontImage.ToString() : null));
			lUI_Image.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			rectTransform.transform.SetParent(LUI_Core.GetParentTransformFromObject(parentObject));
			rectTransform.localPosition = Vector3.zero;
			Image image = gameObject.AddComponent<Image>();
			image.type = Image.Type.Sliced;
			lUI_Image.image = image;
			// Images do not catch raycasts unless asked, so decorative images never block clicks
			// to elements beneath them.
			image.raycastTarget = raycast;
			if (frontImage != null)
			{
				LUI_TextureLoader.instance.LoadTexture(image, frontImage);
			}
			else
			{
				// With no texture key, the Image stays but is disabled, so it draws nothing while
				// its rect still exists for layout and children.
				image.enabled = false;
			}
			lUI_Image.rectTransform = rectTransform;
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = size;
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			return lUI_Image;
		}

		/// <summary>
		/// Same layout steps as AddImage, but the graphic is an LUI_CutoutMask stored in the
		/// wrapper's image field. It is never a raycast target.
		/// </summary>
		public LUI_Image AddCutoutMask(object frontImage, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent)
		{
			LUI_Image lUI_Image = new LUI_Image();
			GameObject gameObject = new GameObject("CutoutMaskImage " + ((frontImage != null) ? frontImage.ToString() : null));
			lUI_Image.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			rectTransform.transform.SetParent(LUI_Core.GetParentTransformFromObject(parent));
			rectTransform.localPosition = Vector3.zero;
			LUI_CutoutMask cutoutMask = gameObject.AddComponent<LUI_CutoutMask>();
			cutoutMask.type = Image.Type.Sliced;
			lUI_Image.image = cutoutMask;
			cutoutMask.raycastTarget = false;
			if (frontImage != null)
			{
				LUI_TextureLoader.instance.LoadTexture(cutoutMask, frontImage);
			}
			else
			{
				cutoutMask.enabled = false;
			}
			lUI_Image.rectTransform = rectTransform;
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = size;
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			return lUI_Image;
		}

		public static LUI_Text AddText(TextAnchor alignment, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent, string textString)
		{
			// Uses the default colour and font size, with a shadow.
			return LUI_Core.AddText(CBUI.instance.defaultFontColor, CBUI.instance.defaultFontSize, alignment, pivot, anchor, pos, size, parent, true, textString);
		}

		public static LUI_Text AddText(int textSize, TextAnchor alignment, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parent, string textString)
		{
			// Uses the default colour with a shadow, at the given size.
			return LUI_Core.AddText(CBUI.instance.defaultFontColor, textSize, alignment, pivot, anchor, pos, size, parent, true, textString);
		}

		public static LUI_Text AddText(Color textColor, int textSize, TextAnchor alignment, LUI_Core.Position pivot, LUI_Core.Position anchor, Vector2 pos, Vector2 size, object parentObject, bool shadow, string textString)
		{
			LUI_Text lUI_Text = new LUI_Text();
			GameObject gameObject = new GameObject("Text " + textString);
			lUI_Text.spawnedObject = gameObject;
			RectTransform rectTransform = gameObject.AddComponent<RectTransform>();
			lUI_Text.rectTransform = rectTransform;
			// The text is parented to the canvas first and then moved to the resolved parent; the
			// second call decides the final parent.
			rectTransform.transform.SetParent(CBUI.instance.canvas.transform);
			rectTransform.transform.SetParent(LUI_Core.GetParentTransformFromObject(parentObject));
			rectTransform.localPosition = Vector3.zero;
			rectTransform.pivot = LUI_Core.GetPivot(pivot);
			rectTransform.anchorMax = LUI_Core.GetPivot(anchor);
			rectTransform.anchorMin = LUI_Core.GetPivot(anchor);
			rectTransform.offsetMax = Vector2.zero;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.anchoredPosition = pos;
			rectTransform.sizeDelta = size;
			rectTransform.localScale = new Vector3(1f, 1f, 1f);
			Text text = gameObject.AddComponent<Text>();
			// Text never catches raycasts, so labels on buttons and sliders do not block clicks
			// meant for the control underneath.
			text.raycastTarget = false;
			text.alignment = alignment;
			text.text = textString;
			// Vertical overflow is the default, so text taller than its box spills out instead of
			// disappearing.
			text.verticalOverflow = VerticalWrapMode.Overflow;
			if (shadow)
			{
				Shadow textShadow = gameObject.AddComponent<Shadow>();
				// The black shadow is offset one unit right and one unit down.
				textShadow.effectColor = Color.black;
				textShadow.effectDistance = new Vector2(1f, -1f);
			}
			text.font = CBUI.instance.defaultFont;
			text.fontSize = textSize;
			text.color = textColor;
			lUI_Text.text = text;
			return lUI_Text;
		}

		private void PlaySound(object[] vars)
		{
			// vars[0] must be a boxed int, or the cast throws; AddButton always stores one. Sound
			// id 0 means silence, and nothing plays when no AudioHandler exists.
			int num = (int)vars[0];
			if (num != 0 && AudioHandler.instance != null)
			{
				AudioHandler.instance.Play2DSound(num);
			}
		}

		/// <summary>
		/// Maps a Position to normalized rect coordinates, where (0,0) is the bottom-left and (1,1)
		/// the top-right. It is used for both pivots and point anchors. Example: topRight gives
		/// (1,1). Any value not tested below falls back to topLeft (0,1).
		/// </summary>
		public static Vector2 GetPivot(LUI_Core.Position p)
		{
			if (p == LUI_Core.Position.center)
			{
				return new Vector2(0.5f, 0.5f);
			}
			if (p == LUI_Core.Position.topLeft)
			{
				return new Vector2(0f, 1f);
			}
			if (p == LUI_Core.Position.topRight)
			{
				return new Vector2(1f, 1f);
			}
			if (p == LUI_Core.Position.bottomRight)
			{
				return new Vector2(1f, 0f);
			}
			if (p == LUI_Core.Position.middleRight)
			{
				return new Vector2(1f, 0.5f);
			}
			if (p == LUI_Core.Position.middleLeft)
			{
				return new Vector2(0f, 0.5f);
			}
			if (p == LUI_Core.Position.bottomMiddle)
			{
				return new Vector2(0.5f, 0f);
			}
			if (p == LUI_Core.Position.topMiddle)
			{
				return new Vector2(0.5f, 1f);
			}
			if (p == LUI_Core.Position.bottomLeft)
			{
				return new Vector2(0f, 0f);
			}
			return new Vector2(0f, 1f);
		}

		/// <summary>
		/// Set in Awake; AddScrollView depends on it.
		/// </summary>
		public static LUI_Core instance;

		public List<LUIRect> rects = new List<LUIRect>();
	}
}
