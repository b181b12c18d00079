using UnityEngine;
using UnityEngine.UI;

namespace LUI{
	public class LUI_Text : LUIRect {
		public Text text;

		public void SetText(string s){
			text.text = s;	
			// Renames the GameObject after its text so the item is easy to find in the hierarchy.
			spawnedObject.gameObject.name = "Text " + s;
		}
		
		public void SetFont(Font f){
			text.font = f;
		}

		public void SetFont(string fontName) {
			// Loads from a Resources/Fonts folder; a missing name leaves the font null.
			text.font = Resources.Load<Font>("Fonts/" + fontName);
		}
		
		public void SetTextColor (Color c){
			text.color = c;
			// Sets the alpha through SetTextAlpha as well so the renderer alpha and shadow alpha
			// follow the color.
			SetTextAlpha(c.a);
		}

		public void SetTextAlpha(float a){
			text.color = new Color(text.color.r, text.color.g, text.color.b, a);
			// The canvas renderer alpha multiplies the color alpha, so both are set to keep them
			// from compounding.
			text.canvasRenderer.SetAlpha(a);
			// Shadows get the same alpha so outlines fade along with the text.
			foreach(Shadow shadow in spawnedObject.GetComponents<Shadow>()){
				shadow.effectColor = new Color(shadow.effectColor.r, shadow.effectColor.g, shadow.effectColor.b, a);
			}
		}

		public void SetTextSize(int size){
			text.fontSize = size;
		}

		public float GetTextSize(){
			return text.fontSize;
		}

		public float GetTextAlpha(){
			return text.color.a;
		}

		public void SetTextAnchor(TextAnchor a){
			text.alignment = a;
		}

		public float GetPreferredWidth(){
			return text.preferredWidth;
		}

		public float GetPreferredHeight(){
			return text.preferredHeight;
		}

		public void SetSizeToPreferred() {
			SetSize(GetPreferredWidth(), GetPreferredHeight());
		}

		public void SetVerticalOverflow(VerticalWrapMode v) {
			text.verticalOverflow = v;
		}

		public void SetHorizontalOverflow(HorizontalWrapMode v) {
			text.horizontalOverflow = v;
		}

		/// <summary>
		/// Lerps the text alpha to the desired value
		/// </summary>
		/// <param name="alpha">The alpha to lerp to</param>
		
		public void LerpTextAlpha(float alpha){
			SetTextAlpha(Mathf.Lerp(text.color.a, alpha, 5*Time.deltaTime));
		}

		public void LerpTextAlpha(float alpha, float speed){
			SetTextAlpha(Mathf.Lerp(text.color.a, alpha, speed * Time.deltaTime));
		}


		/// <summary>
		/// Returns the text component's string value
		/// </summary>
		
		public string GetText(){
			return text.text;
		}
		
		/// <summary>
		/// Four shadows at diagonal offsets of 0.5 approximate an outline around the glyphs.
		/// </summary>
		public void AddOutline() {
			float strength = 0.5f;
			AddShadow(new Vector3(strength, strength));
			AddShadow(new Vector3(-strength, -strength));
			AddShadow(new Vector3(-strength, strength));
			AddShadow(new Vector3(strength, -strength));
		}

		public void AddOutline(float outlineWidth) {
			AddShadow(new Vector3(outlineWidth, outlineWidth));
			AddShadow(new Vector3(-outlineWidth, -outlineWidth));
			AddShadow(new Vector3(-outlineWidth, outlineWidth));
			AddShadow(new Vector3(outlineWidth, -outlineWidth));
		}

		public void AddShadow() {
			AddShadow(new Vector2(1f, -1f));
		}

		/// <summary>
		/// Adds a shadow component to the text, with an offset distance defined by the parameter
		/// </summary>
		/// <param name="effectDistance">The offset of the shadow</param>
		
		public void AddShadow(Vector2 effectDistance){
			// Each call adds another component; calling it repeatedly stacks shadows.
			Shadow shadow = spawnedObject.AddComponent<Shadow>();
			shadow.effectColor = CBUI.instance.textShadowColor;
			shadow.effectDistance = effectDistance;
		}
		
		/// <summary>
		/// Allows you to add a fontStyle to the text
		/// </summary>
		/// <param name="fs">Normal, Bold, Italic or BoldAndItalic</param>
		public void SetFontStyle(FontStyle fs) {
			text.fontStyle = fs;
		}
	}

}
