/*
 * Checks the mod's machine tinting and its icon lookups. The tinting tests build machines, let the
 * factory create their game objects and run frames so the attached tinters recolour materials. The
 * theory calls the private TintMaterial directly by reflection. The icon tests go through AssetsDb
 * and AssetBundleLoader, and they load icons from a temporary folder to check skipping and
 * warnings.
 */
using System.IO;
using System.Reflection;
using Mafi;
using Mafi.Core;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Factory.Machines;
using Mafi.Unity;
using Mafi.Unity.Entities.Static;
using UnityEngine;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class TintAndIconTests {
    /// <summary>The host's machine entity, which the stand-in lacks, so that EntitiesManager.Build builds machines.</summary>
    private static void frames(int count) {
      for (int i = 0; i < count; i++) {
        PlayerLoop.RunFrame();
      }
    }

    [Fact]
    public void Cannery_and_refinery_get_one_tinter_that_tints_after_30_frames_for_3_passes() {
      var loader = ModTestHost.Load();
      var entities = loader.Resolver.Resolve<EntitiesManager>();
      var factory = loader.Resolver.Resolve<LayoutEntityMbFactory>();
      GameObject create(MachineProto.ID id) => factory.Create(entities.Build(loader.ProtosDb.GetOrThrow<MachineProto>(id))).gameObject;
      var cannery = entities.Build(loader.ProtosDb.GetOrThrow<MachineProto>(ModIds.Buildings.Cannery));
      GameObject go = factory.Create(cannery).gameObject;
      // A second Create for the same entity returns the same game object, and the single-tinter
      // check below runs after both calls.
      Assert.Same(go, factory.Create(cannery).gameObject);
      Assert.IsType<CanneryTinter>(Assert.Single(go.GetComponentsInChildren<CanneryTinter>()));
      GameObject refinery = create(ModIds.Buildings.FuelRefinery);
      // GetComponentsInChildren<CanneryTinter> finds the refinery's FuelRefineryTinter, so that
      // type derives from CanneryTinter.
      Assert.IsType<FuelRefineryTinter>(Assert.Single(refinery.GetComponentsInChildren<CanneryTinter>()));
      Assert.Empty(create(ModIds.Buildings.Meatworks).GetComponentsInChildren<CanneryTinter>());

      var texture = new Texture2D(2, 1);
      texture.SetPixels(new[] { new Color(0.8f, 0.3f, 0.2f), new Color(1f, 1f, 1f) });
      var red = new Material("_Color") { mainTexture = texture };
      red.SetColor("_Color", new Color(0.8f, 0.3f, 0.2f));
      var sharing = new Material { mainTexture = texture };
      var part = new GameObject("part");
      part.transform.SetParent(go.transform);
      // Two materials on one renderer share one texture, which checks that the tinted copy is
      // shared too. The refinery's grey material sits on its root object.
      part.AddComponent<MeshRenderer>().sharedMaterials = new[] { red, sharing };
      var grey = new Material("_Color");
      grey.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f));
      refinery.AddComponent<MeshRenderer>().material = grey;

      // Nothing changes during the first 30 frames. The 31st frame runs the first pass, turning
      // the reddish colour to (0.75, 0.35, 0.15) and the grey to (0.82, 0.82, 0.85).
      frames(30);
      Assert.Equal(new Color(0.8f, 0.3f, 0.2f), red.GetColor("_Color"));
      Assert.Same(texture, red.mainTexture);
      frames(1);
      Assert.Equal(new Color(0.75f, 0.35f, 0.15f), red.GetColor("_Color"));
      Assert.Equal(new Color(0.82f, 0.82f, 0.85f), grey.GetColor("_Color"));
      var copy = Assert.IsType<Texture2D>(red.mainTexture);
      // The texture is replaced by one copy used by both materials. Only the coloured pixel
      // changes; the white one stays white.
      Assert.Same(copy, sharing.mainTexture);
      Color[] tinted = copy.GetPixels();
      Assert.NotEqual(texture.GetPixels()[0], tinted[0]);
      Assert.Equal(new Color(1f, 1f, 1f), tinted[1]);

      // Passes 2 and 3 keep the cached copy as it is; after them the tinter stops.
      frames(62);
      Assert.Same(copy, red.mainTexture);
      Assert.Equal(tinted, copy.GetPixels());
      red.SetColor("_Color", new Color(0.8f, 0.3f, 0.2f));
      frames(31);
      Assert.Equal(new Color(0.8f, 0.3f, 0.2f), red.GetColor("_Color"));
    }

    [Theory]
    [InlineData(0.8f, 0.3f, 0.2f, 0.75f, 0.35f, 0.15f, 0.7012f, 0.2756f, 0.0878f)]
    [InlineData(0.42f, 0.05f, 0.05f, 0.75f, 0.35f, 0.15f, 0.4788f, 0.1644f, 0.0322f)]
    [InlineData(0.5f, 0.5f, 0.5f, 0.82f, 0.82f, 0.85f, 0.5f, 0.5f, 0.525f)]
    [InlineData(0.1f, 0.1f, 0.1f, 0.15f, 0.15f, 0.18f, 0.2f, 0.2f, 0.24f)]
    [InlineData(1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f, 1f)]
    public void TintMaterial_turns_red_brown_grey_silver_and_dark_charcoal(float r, float g, float b,
        float colorR, float colorG, float colorB, float pixelR, float pixelG, float pixelB) {
      var texture = new Texture2D(1, 1);
      texture.SetPixels(new[] { new Color(r, g, b) });
      var material = new Material("_Color") { mainTexture = texture };
      material.SetColor("_Color", new Color(r, g, b));

      // TintMaterial is private and static, so it is invoked by reflection with the material as
      // its only argument. It returns whether it tinted.
      var tinted = (bool)typeof(CanneryTinter).GetMethod("TintMaterial", BindingFlags.NonPublic | BindingFlags.Static)
        .Invoke(null, new object[] { material });

      // White is left alone: the call returns false and the original texture stays, while every
      // other row gets a copied texture.
      Assert.Equal(r != 1f, tinted);
      Assert.Equal(new Color(colorR, colorG, colorB), material.GetColor("_Color"));
      Assert.Equal(r == 1f, ReferenceEquals(texture, material.mainTexture));
      Color pixel = ((Texture2D)material.mainTexture).GetPixels()[0];
      // Pixels are compared within 1e-4; for example, (0.8, 0.3, 0.2) becomes about (0.7012,
      // 0.2756, 0.0878).
      Assert.Equal(new[] { pixelR, pixelG, pixelB }, new[] { pixel.r, pixel.g, pixel.b }, (x, y) => System.Math.Abs(x - y) < 1e-4f);
    }

    [Fact]
    public void Icons_in_Assets_are_served_by_the_asset_lookups_in_any_case() {
      var loader = ModTestHost.Load();
      var assets = loader.Resolver.Resolve<AssetsDb>();
      var bundles = loader.Resolver.Resolve<AssetBundleLoader>();
      var hostTexture = new Texture2D(4, 4);
      // A host asset registered under Base/Icon.png must still be served once the mod's icons are
      // added.
      bundles.AddLoadedAsset("Base/Icon.png", hostTexture);
      // Only the process's first sprite request fills the bundle cache; this test makes that first request.
      typeof(CustomIconPatch).GetField("s_injected", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);

      // Mixed case in folder and extension still finds AAF.png, and the sprite and texture lookups
      // return the same texture.
      Sprite sprite = assets.GetSharedSprite("livestockandagriculturemod/AAF.PNG");
      Assert.Equal(1, sprite.texture.width);
      Assert.Same(sprite.texture, assets.GetSharedTexture("LivestockAndAgricultureMOD/AAF.png"));
      // The sprite request has filled the bundle cache under the mod path, and an all-caps texture
      // lookup returns that cached object.
      Assert.True(bundles.TryGetAsset("LivestockAndAgricultureMOD/Insecticide.png", out UnityEngine.Object cached));
      Assert.Same(assets.GetSharedTexture("LIVESTOCKANDAGRICULTUREMOD/INSECTICIDE.PNG"), cached);
      Assert.Same(hostTexture, assets.GetSharedTexture("Base/Icon.png"));
      Assert.Same(hostTexture, assets.GetSharedSprite("Base/Icon.png").texture);
      Assert.Null(assets.GetSharedSprite("LivestockAndAgricultureMOD/Missing.png"));
      // A product's icon is asked for by the path in its proto.
      var cod = loader.ProtosDb.GetOrThrow<Mafi.Core.Products.ProductProto>(CodIds.Cod);
      Assert.Equal("Cod_Icon", assets.GetSharedSprite(cod.Graphics.IconPath.Value).name);
    }

    [Fact]
    public void An_unreadable_icon_is_skipped_and_a_folder_without_Assets_warns() {
      var assets = ModTestHost.Load().Resolver.Resolve<AssetsDb>();
      string root = Directory.CreateTempSubdirectory().FullName;
      // CreateDirectory returns Sub, so dir is its parent, root/Assets.
      string dir = Directory.CreateDirectory(Path.Combine(root, "Assets", "Sub")).Parent.FullName;
      string png = Path.Combine(ModTestHost.ModFolder, "Assets", "AAF.png");
      File.Copy(png, Path.Combine(dir, "Good.png"));
      File.Copy(png, Path.Combine(dir, "Sub", "Deep.png"));
      // A link to a missing file cannot be read, which gives one icon that must fail to load.
      File.CreateSymbolicLink(Path.Combine(dir, "Broken.png"), Path.Combine(root, "nowhere.png"));

      HarmonyPatches.InitializeCustomIcons(root);
      // The second call points at Sub, which has no Assets folder, so it triggers the warning.
      // Deep.png in the subfolder is never loaded.
      HarmonyPatches.InitializeCustomIcons(Path.Combine(dir, "Sub"));

      Assert.Contains(Log.Lines, l => l.StartsWith("WARNING: [LivestockMOD] Failed to load icon " + Path.Combine(dir, "Broken.png")));
      Assert.Null(assets.GetSharedTexture("LivestockAndAgricultureMOD/Broken.png"));
      Assert.NotNull(assets.GetSharedTexture("LivestockAndAgricultureMOD/good.png"));
      Assert.Null(assets.GetSharedTexture("LivestockAndAgricultureMOD/Deep.png"));
      Assert.Contains("WARNING: [LivestockMOD] Assets folder not found at " + Path.Combine(dir, "Sub", "Assets"), Log.Lines);
      Directory.Delete(root, true);
    }
  }
}
