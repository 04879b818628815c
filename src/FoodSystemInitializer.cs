using System.Linq;
using Mafi;
using Mafi.Core.Buildings.Settlements;
using Mafi.Core.Entities;
using Mafi.Core.Population;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// On a loaded save, the settlement food modules that were built before the mod's foods existed
    /// do not accept them. This lets each of them, and each one built later, accept the mod's foods.
    /// </summary>
    public class FoodSystemInitializer
    {
        /// <summary>
        /// The products of the FoodProtos that ApparelData and BeverageCategoryData register; their
        /// ids carry the mod's prefix.
        /// </summary>
        private readonly ProductProto[] m_modFoodProducts;

        public FoodSystemInitializer(IEntitiesManager entitiesManager, ProtosDb protosDb)
        {
            m_modFoodProducts = protosDb.All<FoodProto>()
                .Where(food => food.Id.Value.StartsWith("Livestock_"))
                .Select(food => food.Product)
                .ToArray();
            int joined = entitiesManager.Entities.OfType<SettlementFoodModule>().Count(JoinModFoods);
            entitiesManager.EntityAdded += OnEntityAdded;
            Log.Info($"[LivestockMOD] FoodSystemInitializer joined {joined} settlement food module(s)");
        }

        private void OnEntityAdded(IEntity entity)
        {
            if (entity is SettlementFoodModule module && JoinModFoods(module))
            {
                Log.Info($"[LivestockMOD] FoodSystemInitializer joined settlement food module {module.Id}");
            }
        }

        /// <summary>
        /// Returns true when the module lacked one of the mod's foods and accepts it now.
        /// </summary>
        private bool JoinModFoods(SettlementFoodModule module)
        {
            bool joined = false;
            foreach (ProductProto product in m_modFoodProducts)
            {
                joined |= module.AddAcceptedProduct(product);
            }
            return joined;
        }
    }
}
