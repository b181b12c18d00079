using UnityEngine;

public class TextureScaler
{
  public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
  {
    // The read rectangle covers the render target that _gpu_scale leaves active, starting at its
    // origin.
    Rect texR = new Rect(0, 0, width, height);
    _gpu_scale(src, width, height, mode);

    //Get rendered data back to a new texture
    Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
    result.Reinitialize(width, height);
    // ReadPixels copies from the active render target that _gpu_scale set, so these calls must
    // come straight after it. The result is then applied, so its pixels are uploaded to the GPU.
    result.ReadPixels(texR, 0, 0, true);
    result.Apply(true);
    _release_target();
    return result;
  }

  public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
  {
    Rect texR = new Rect(0, 0, width, height);
    _gpu_scale(tex, width, height, mode);

    //Update new texture
    tex.Reinitialize(width, height);
    tex.ReadPixels(texR, 0, 0, true);
    _release_target();
    tex.Apply(true);
  }

  static void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode)
  {
    //We need the source texture in VRAM because we render with it
    src.filterMode = fmode;
    // The source texture's pixels are uploaded to the GPU before it is drawn.
    src.Apply(true);

    //Using RTT for best quality and performance. Thanks, Unity 5
    RenderTexture rtt = new RenderTexture(width, height, 32);
    Graphics.SetRenderTarget(rtt);

    //Setup 2D matrix in range 0..1, so nobody needs to care about sizes
    GL.LoadPixelMatrix(0, 1, 1, 0);

    //Then clear & draw the texture to fill the entire RTT.
    GL.Clear(true, true, new Color(0, 0, 0, 0));
    Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
  }

  static void _release_target()
  {
    RenderTexture rtt = RenderTexture.active;
    RenderTexture.active = null;
    rtt.Release();
    Object.Destroy(rtt);
  }
}
