// Stand-in for HighlightPlus (outline/glow renderer effect): plain, keeps its values.
using UnityEngine;

namespace HighlightPlus
{
    public class HighlightProfile : ScriptableObject { }

    public class HighlightEffect : MonoBehaviour
    {
        public bool highlighted;
        public HighlightProfile profile;
        public void SetHighlighted(bool state) { highlighted = state; }
        public void Refresh() { }
        public void ProfileLoad(HighlightProfile fromProfile) { profile = fromProfile; }
    }
}
