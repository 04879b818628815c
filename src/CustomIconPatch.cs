/*
 * Loads each top-level PNG in the mod's Assets folder into a texture and a sprite, keyed by a
 * virtual path under MOD_ICON_PREFIX. It then patches AssetsDb.GetSharedSprite and
 * GetSharedTexture with prefixes that return these assets for matching paths instead of running
 * the original lookup. Only files loaded during Apply can be returned later. On the first sprite
 * request, the textures are also written into the asset bundle loader's private dictionary through
 * reflection. Failures to load a file or to inject are logged as warnings, not thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Mafi;
using Mafi.Unity;
using UnityEngine;
using HarmonyLib;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Loads PNG icons from Assets/ folder and makes them available
    /// to Unity's Sprite/Texture2D asset lookup system.
    /// </summary>
    public static class CustomIconPatch
    {
        public const string MOD_ICON_PREFIX = "LivestockAndAgricultureMOD/";
        /// <summary>
        /// Each asset is stored twice, under its exact virtual path and under a lowercased copy, so
        /// the prefixes can match a path in any letter case. The two keys are the same entry when
        /// the path is already lowercase.
        /// </summary>
        private static readonly Dictionary<string, Sprite> s_sprites = new Dictionary<string, Sprite>();
        private static readonly Dictionary<string, Texture2D> s_textures = new Dictionary<string, Texture2D>();
        /// <summary>
        /// Set before the first injection attempt, so InjectIntoBundleLoader runs at most once,
        /// even if it fails.
        /// </summary>
        private static bool s_injected = false;
        private static bool s_redirecting = false;

        public static void Apply(Harmony harmony, string modRootPath)
        {
            // Load icons from Assets/ folder (loose PNG files in mod directory)
            string assetsPath = Path.Combine(modRootPath, "Assets");
            if (Directory.Exists(assetsPath))
            {
                string[] pngFiles = Directory.GetFiles(assetsPath, "*.png", SearchOption.TopDirectoryOnly);
                foreach (string pngFile in pngFiles)
                {
                    try
                    {
                        string fileName = Path.GetFileName(pngFile);
                        string virtualPath = MOD_ICON_PREFIX + fileName;
                        // For example, "Cod.png" gives "LivestockAndAgricultureMOD/Cod.png" and
                        // the key "livestockandagriculturemod/cod.png".
                        string lookupKey = virtualPath.ToLowerInvariant();

                        byte[] pngData = File.ReadAllBytes(pngFile);
                        // LoadImage replaces the 2x2 starting size with the PNG's own dimensions,
                        // so the width and height read below are the image's.
                        Texture2D tex = new Texture2D(2, 2);
                        tex.LoadImage(pngData);
                        tex.Apply();

                        // The sprite covers the whole texture, with its pivot at the center and
                        // 100 pixels per unit.
                        Sprite sprite = Sprite.Create(
                            tex,
                            new Rect(0, 0, tex.width, tex.height),
                            new Vector2(0.5f, 0.5f),
                            100.0f
                        );
                        // For example, "Cod.png" gives a sprite named "Cod_Icon"; the Replace
                        // matches only the lowercase ".png".
                        sprite.name = fileName.Replace(".png", "") + "_Icon";

                        UnityEngine.Object.DontDestroyOnLoad(tex);
                        UnityEngine.Object.DontDestroyOnLoad(sprite);

                        s_textures[virtualPath] = tex;
                        s_textures[lookupKey] = tex;
                        s_sprites[virtualPath] = sprite;
                        s_sprites[lookupKey] = sprite;
                        Log.Info($"[LivestockMOD] Loaded custom icon: {virtualPath}");
                    }
                    catch (Exception ex)
                    {
                        Log.Warning($"[LivestockMOD] Failed to load icon {pngFile}: {ex.Message}");
                    }
                }
            }
            else
            {
                Log.Warning($"[LivestockMOD] Assets folder not found at {assetsPath}");
            }

            // Patch GetSharedSprite: inject custom sprites into bundle cache first,
            // then fall through to the original method.
            MethodInfo getSpriteMethod = typeof(AssetsDb)
                .GetMethod("GetSharedSprite", BindingFlags.Public | BindingFlags.Instance);
            if (getSpriteMethod != null)
            {
                harmony.Patch(getSpriteMethod,
                    prefix: new HarmonyMethod(typeof(CustomIconPatch), nameof(GetSharedSpritePrefix)),
                    postfix: null);
                Log.Info("[LivestockMOD] Patched AssetsDb.GetSharedSprite");
            }

            // Patch GetSharedTexture: same approach
            MethodInfo getTextureMethod = typeof(AssetsDb)
                .GetMethod("GetSharedTexture", BindingFlags.Public | BindingFlags.Instance);
            if (getTextureMethod != null)
            {
                harmony.Patch(getTextureMethod,
                    prefix: new HarmonyMethod(typeof(CustomIconPatch), nameof(GetSharedTexturePrefix)),
                    postfix: null);
                Log.Info("[LivestockMOD] Patched AssetsDb.GetSharedTexture");
            }
        }

        // Runs before the original method.
        private static bool GetSharedSpritePrefix(AssetsDb __instance,
            string spriteAssetPath, ref Sprite __result)
        {
            if (s_redirecting) return true; // avoid recursion

            // Ensure our sprites are in the bundle cache
            if (!s_injected && __instance != null)
            {
                s_injected = true;
                InjectIntoBundleLoader(__instance);
            }

            // Check if this is one of our mod icons
            if (s_sprites.TryGetValue(spriteAssetPath, out Sprite sprite) && sprite != null)
            {
                __result = sprite;
                return false; // skip original
            }

            // Case-insensitive fallback
            string key = spriteAssetPath.ToLowerInvariant();
            if (s_sprites.TryGetValue(key, out Sprite sprite2) && sprite2 != null)
            {
                __result = sprite2;
                return false;
            }

            return true; // run original
        }

        /// <summary>
        /// Uses the same two-step lookup as the sprite prefix but does not trigger injection. A
        /// path that was not loaded from Assets falls through to the original method.
        /// </summary>
        private static bool GetSharedTexturePrefix(string textureAssetPath,
            ref Texture2D __result)
        {
            if (s_textures.TryGetValue(textureAssetPath, out Texture2D tex) && tex != null)
            {
                __result = tex;
                return false;
            }

            string key = textureAssetPath.ToLowerInvariant();
            if (s_textures.TryGetValue(key, out Texture2D tex2) && tex2 != null)
            {
                __result = tex2;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Inject our textures into the AssetBundleLoader's internal cache
        /// so Unity's asset resolution picks them up.
        /// </summary>
        private static void InjectIntoBundleLoader(AssetsDb assetsDb)
        {
            // With no PNG loaded there is nothing to inject, and the loader is not touched.
            if (s_textures.Count == 0) return;

            try
            {
                // Find the AssetBundleLoader field
                FieldInfo loaderField = typeof(AssetsDb)
                    .GetField("m_assetBundleLoader",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                if (loaderField == null)
                {
                    // Fall back to any field of type AssetBundleLoader
                    foreach (FieldInfo f in typeof(AssetsDb).GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                    {
                        if (f.FieldType == typeof(AssetBundleLoader))
                        {
                            loaderField = f;
                            break;
                        }
                    }
                }
                if (loaderField == null) return;

                object loaderObj = loaderField.GetValue(assetsDb);
                if (loaderObj == null) return;

                FieldInfo loadedField = typeof(AssetBundleLoader)
                    .GetField("m_loadedAssets",
                        BindingFlags.NonPublic | BindingFlags.Instance);
                if (loadedField == null) return;

                object dictObj = loadedField.GetValue(loaderObj);
                if (dictObj == null) return;

                // The dictionary's generic type is not known here, so its indexer setter is
                // invoked by reflection. Indexer assignment adds or replaces, so a key that is
                // already present does not throw.
                MethodInfo setMethod = dictObj.GetType().GetMethod("set_Item", BindingFlags.Public | BindingFlags.Instance);
                if (setMethod == null) return;

                foreach (var kvp in s_textures)
                {
                    string key = kvp.Key;
                    // Both key forms end in ".png", so each texture is written under its exact
                    // path and its lowercased path.
                    if (key.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
                    {
                        setMethod.Invoke(dictObj, new object[] { key, kvp.Value });
                    }
                }
                // The logged count is the number of cache entries, which can be up to twice the
                // number of PNG files because of the two keys.
                Log.Info($"[LivestockMOD] Injected {s_textures.Count} custom textures into AssetBundleLoader");
            }
            catch (Exception ex)
            {
                Log.Warning($"[LivestockMOD] Failed to inject textures: {ex.Message}");
            }
        }
    }
}
