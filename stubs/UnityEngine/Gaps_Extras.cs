// Stand-in for the UnityEngine engine: ScalableBufferManager (dynamic resolution). Nothing is
// rendered; it keeps the scale factors it was last given.
namespace UnityEngine
{
    public static class ScalableBufferManager
    {
        public static float widthScaleFactor { get; private set; } = 1f;
        public static float heightScaleFactor { get; private set; } = 1f;

        public static void ResizeBuffers(float widthScale, float heightScale)
        {
            widthScaleFactor = widthScale;
            heightScaleFactor = heightScale;
        }
    }
}
