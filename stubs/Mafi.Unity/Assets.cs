// Stand-in of the host game, so that the mod can run here: the asset lookups and the factory that
// makes the game object of a built entity.
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Mafi.Core.Entities.Static;
using UnityEngine;

namespace Mafi.Unity {

  /// <summary>Keeps the assets loaded from the game's bundles by path.</summary>
  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class AssetBundleLoader {
    private readonly Dictionary<string, Object> m_loadedAssets = new Dictionary<string, Object>();

    public void AddLoadedAsset(string path, Object asset) => m_loadedAssets[path] = asset;
    public bool TryGetAsset(string path, out Object asset) => m_loadedAssets.TryGetValue(path, out asset);
  }

  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class AssetsDb {
    private readonly AssetBundleLoader m_assetBundleLoader;

    public AssetsDb(AssetBundleLoader assetBundleLoader) { m_assetBundleLoader = assetBundleLoader; }

    /// <summary>A sprite of the loaded texture at that path, or null.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Sprite GetSharedSprite(string spriteAssetPath) {
      m_assetBundleLoader.TryGetAsset(spriteAssetPath, out Object asset);
      if (asset is Texture2D texture) {
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
      }
      return asset as Sprite;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public Texture2D GetSharedTexture(string textureAssetPath) {
      m_assetBundleLoader.TryGetAsset(textureAssetPath, out Object asset);
      return asset as Texture2D;
    }
  }
}

namespace Mafi.Unity.Entities {

  /// <summary>The behaviour on the game object of an entity.</summary>
  public class EntityMb : MonoBehaviour { }
}

namespace Mafi.Unity.Entities.Static {

  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class LayoutEntityMbFactory {
    private readonly Dictionary<ILayoutEntity, Mafi.Unity.Entities.EntityMb> m_created = new Dictionary<ILayoutEntity, Mafi.Unity.Entities.EntityMb>();

    /// <summary>Makes the game object of a built entity; an entity that has one gets it again.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public Mafi.Unity.Entities.EntityMb Create(ILayoutEntity entity) {
      if (m_created.TryGetValue(entity, out Mafi.Unity.Entities.EntityMb existing)) {
        return existing;
      }
      var gameObject = new GameObject(entity.Prototype.Id.Value);
      var mb = gameObject.AddComponent<Mafi.Unity.Entities.EntityMb>();
      m_created[entity] = mb;
      return mb;
    }
  }
}
