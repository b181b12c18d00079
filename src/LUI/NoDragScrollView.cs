using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LUI
{
    //This class stops the scrollview from being draggable (sliding viewport)
    public class NoDragScrollView : ScrollRect
    {
        public override void OnBeginDrag(PointerEventData eventData) { }

        public override void OnDrag(PointerEventData eventData) { }

        public override void OnEndDrag(PointerEventData eventData) { }
    }
}
