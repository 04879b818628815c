/*
 * Recolors the renderers of the game object it is attached to, retrying on a frame timer in
 * LateUpdate until three attempts report success. TintMaterial moves red colors to brown, mid-gray
 * to light silver and dark to charcoal. It does this on the material's _Color and, pixel by pixel,
 * on a GPU read-back copy of its main texture. Tinted texture copies live in a static cache shared
 * by all instances, so a source texture that yields any tinted pixel is processed only once.
 */
using UnityEngine;

namespace LivestockAndAgricultureMOD
{
    public partial class CanneryTinter : MonoBehaviour
    {
        /// <summary>
        /// Counts calls to TintRenderers that returned true. Once it reaches 3, LateUpdate returns
        /// at once and does no more work.
        /// </summary>
        private int _successCount = 0;
        /// <summary>
        /// Frames to wait before the next attempt. Starting at 30, the first attempt runs on the
        /// 31st LateUpdate, and each attempt resets the counter, so later attempts come every 31
        /// frames.
        /// </summary>
        private int _skipFrames = 30;

        private void LateUpdate()
        {
            if (_successCount >= 3) return;

            if (_skipFrames > 0)
            {
                _skipFrames--;
                return;
            }
            _skipFrames = 30;

            if (TintRenderers(gameObject))
                _successCount++;
        }

        /// <summary>
        /// Tinted texture cache: key is the original Texture2D instance ID,
        /// value is the pre-generated tinted copy.
        /// Materials are shared, so all instances using the same texture
        /// show the tinted copy.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<int, Texture2D> s_tintedTextureCache
            = new System.Collections.Generic.Dictionary<int, Texture2D>();

        private static bool TintMaterial(Material mat)
        {
            bool tinted = false;

            // 1. Solid color: red -> brown, metallic-gray -> light silver, dark -> charcoal
            if (mat.HasProperty("_Color"))
            {
                Color c = mat.GetColor("_Color");
                float r = c.r, g = c.g, b = c.b;
                // Weighted luminance; for example, pure red (1,0,0) gives 0.3 and white gives 1.0.
                float lum = r * 0.3f + g * 0.59f + b * 0.11f;

                // The three tests are checked in order, so a color that matches more than one
                // takes the first. For example, (0.45,0.05,0.05) is red even though its luminance
                // of about 0.17 also passes the dark test.
                bool isRed = r > 0.4f && r > g * 1.5f && r > b * 1.5f;
                // Gray means all channels lie within 0.2 of red and luminance is in the middle
                // band; for example, (0.5,0.5,0.55) qualifies.
                bool isMetalGray = lum > 0.25f && lum < 0.7f
                    && Mathf.Abs(r - g) < 0.2f && Mathf.Abs(r - b) < 0.2f;
                bool isDark = lum < 0.2f;

                if (isRed)
                {
                    // The original alpha is kept, so only the hue changes.
                    mat.SetColor("_Color", new Color(0.75f, 0.35f, 0.15f, c.a));
                    tinted = true;
                }
                else if (isMetalGray)
                {
                    mat.SetColor("_Color", new Color(0.82f, 0.82f, 0.85f, c.a));
                    tinted = true;
                }
                else if (isDark)
                {
                    mat.SetColor("_Color", new Color(0.15f, 0.15f, 0.18f, c.a));
                    tinted = true;
                }
            }

            // 2. Main texture: use cached tinted copy or generate one
            var tex = mat.mainTexture as Texture2D;
            if (tex != null)
            {
                int srcId = tex.GetInstanceID();

                // Check if we already have a tinted copy
                if (s_tintedTextureCache.TryGetValue(srcId, out Texture2D cached))
                {
                    mat.mainTexture = cached;
                    return true;
                }

                // Generate new tinted copy via GPU readback
                RenderTexture rt = RenderTexture.GetTemporary(
                    tex.width, tex.height, 0, RenderTextureFormat.Default);
                Graphics.Blit(tex, rt);
                RenderTexture prev = RenderTexture.active;
                RenderTexture.active = rt;
                Texture2D readable = new Texture2D(tex.width, tex.height, TextureFormat.RGBA32, false);
                readable.ReadPixels(new Rect(0, 0, tex.width, tex.height), 0, 0);
                // The previously active render target is restored and the temporary is released
                // before the pixel loop, so other rendering is left as it was.
                RenderTexture.active = prev;
                RenderTexture.ReleaseTemporary(rt);

                // Tint every pixel
                Color[] pixels = readable.GetPixels();
                bool texHasTint = false;
                for (int i = 0; i < pixels.Length; i++)
                {
                    Color px = pixels[i];
                    // Nearly transparent pixels are skipped and keep their color.
                    if (px.a < 0.01f) continue;
                    float lum = px.r * 0.3f + px.g * 0.59f + px.b * 0.11f;

                    bool isRed = px.r > 0.4f && px.r > px.g * 1.5f && px.r > px.b * 1.5f;
                    bool isMetalGray = lum > 0.25f && lum < 0.7f
                        && Mathf.Abs(px.r - px.g) < 0.2f && Mathf.Abs(px.r - px.b) < 0.2f;
                    bool isDark = lum < 0.2f;

                    if (isRed)
                    {
                        // Red pixels keep their shading through luminance; for example, lum 0.3
                        // becomes (0.59, 0.22, 0.06).
                        pixels[i] = new Color(
                            Mathf.Clamp01(lum * 0.8f + 0.35f),
                            Mathf.Clamp01(lum * 0.4f + 0.1f),
                            Mathf.Clamp01(lum * 0.2f), px.a);
                        texHasTint = true;
                    }
                    else if (isMetalGray)
                    {
                        pixels[i] = new Color(
                            Mathf.Clamp01(lum * 0.9f + 0.05f),
                            Mathf.Clamp01(lum * 0.9f + 0.05f),
                            Mathf.Clamp01(lum * 0.95f + 0.05f), px.a);
                        texHasTint = true;
                    }
                    else if (isDark)
                    {
                        // Dark pixels are lifted to a bluish charcoal; for example, lum 0 becomes
                        // (0.18, 0.18, 0.22).
                        pixels[i] = new Color(
                            Mathf.Clamp01(0.18f + lum * 0.2f),
                            Mathf.Clamp01(0.18f + lum * 0.2f),
                            Mathf.Clamp01(0.22f + lum * 0.2f), px.a);
                        texHasTint = true;
                    }
                }

                // Only a copy with at least one changed pixel is uploaded, cached and assigned.
                // Otherwise the copy is destroyed, and the same source will be read back again on
                // the next call.
                if (texHasTint)
                {
                    readable.SetPixels(pixels);
                    readable.Apply();
                    // Cache the tinted copy
                    s_tintedTextureCache[srcId] = readable;
                    // Storing the copy under its own instance ID makes a later call on a material
                    // that already uses it hit the cache instead of tinting it again.
                    s_tintedTextureCache[readable.GetInstanceID()] = readable;
                    mat.mainTexture = readable;
                    tinted = true;
                }
                else
                {
                    UnityEngine.Object.Destroy(readable);
                }
            }

            return tinted;
        }
    }
}
