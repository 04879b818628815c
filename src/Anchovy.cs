/*
 * Registers one countable product for the mod. A static class holds the product's ID, and the
 * IModData implementation adds a CountableProductProto with that ID to the prototype database. The
 * product reuses a base-game prefab for its model and takes its icon from the mod's own assets.
 */
using Mafi;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Factory.Machines;
using Mafi.Core.Factory.Recipes;
using Mafi.Core.Maintenance;
using Mafi.Core.Mods;
using Mafi.Core.Prototypes;
using Mafi.Core.Products;
using Mafi.Core.Syncers;
using Mafi.Unity.UiLibrary;
using Mafi.Base;
using Mafi.Core.Entities.Animations;

namespace LivestockAndAgricultureMOD
{
    public static class Anchovy
    {
        /// <summary>
        /// The same field supplies both the prototype ID and the key for its string entry in
        /// RegisterData.
        /// </summary>
        public static readonly ProductProto.ID Anchovies = new ProductProto.ID("Livestock_Anchovies");
    }
    public class AnchovyData : IModData
    {
        public void RegisterData(ProtoRegistrator registrator)
        {
            registrator.PrototypesDb.Add<CountableProductProto>(new CountableProductProto(
                Anchovy.Anchovies,
                Proto.CreateStr(Anchovy.Anchovies, ModTranslation.Get("Anchovies"), null, ModTranslation.Get("Anchovies")),
                3.Quantity(),
                true,
                new CountableProductProto.Gfx("Assets/Base/Products/Countable/IronScrapPressed.prefab", "LivestockAndAgricultureMOD/Anchovy.png")
            ), false);
        }
    }
}
