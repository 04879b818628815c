using Mafi.Core.Prototypes;

namespace LivestockAndAgricultureMOD
{
    /// <summary>
    /// Costs of the mod's buildings that are not built through a machine builder.
    /// </summary>
    internal static class Costs
    {
        public static class Buildings
        {
            public static readonly EntityCostsTpl SettlementFoodModule = new EntityCostsTpl.Builder()
                .CP(40)
                .MaintenanceT1(2)
                .Priority(9)
                .Workers(2);
        }
    }
}
