/*
 * Thin wrapper that forwards value and range calls to a Unity Slider; the range setters take whole
 * numbers only.
 */
using UnityEngine;
using LUI;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LUI {
	public class LUI_Slider : LUIRect {
		public Slider slider;
		public LUI_Text text;

		public float GetValue() {
			return slider.value;
		}
		
		public void SetValue(float v){
			slider.value = v;
		}
		
		public void SetMaxValue(int i){
			slider.maxValue = i;
		}
		
		public void SetMinValue(int i){
			slider.minValue = i;
		}
	}
}
