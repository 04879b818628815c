/*
 * Defines three player input commands for a fish farm (toggle bait, pick a bait product, pick the
 * fish for one of two output slots) and the processor that executes them. Each command carries
 * only the farm's entity ID and, where relevant, a product ID. The processor therefore looks up
 * the farm through the entities manager and the product through ProtosDb when the command runs.
 * Each handler checks its inputs in order and stops at the first failure, logging a warning and
 * setting an error result. It calls into the farm entity only after every check passes, then
 * reports success.
 */
using Mafi;
using Mafi.Core;
using Mafi.Core.Entities;
using Mafi.Core.Input;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Serialization;
using Mafi.Unity.Ui.Library;
using System.Linq;
using UnityEngine;

namespace LivestockAndAgricultureMOD.Buildings.FishFarm
{
    [GenerateSerializer(false, null, 0)]
    public class FishFarmToggleBaitCmd(EntityId farmId) : InputCommand
    {
        public readonly EntityId FishFarmId = farmId;
    }

    [GenerateSerializer(false, null, 0)]
    public class FishFarmSetBaitProductCmd(EntityId farmId, ProductProto baitProduct) : InputCommand
    {
        public readonly EntityId FishFarmId = farmId;
        /// <summary>
        /// Only the product's ID is stored, not the prototype. The processor looks the prototype up
        /// again, so the product must still exist in ProtosDb when the command executes.
        /// </summary>
        public readonly ProductProto.ID BaitProductId = baitProduct.Id;
    }

    [GenerateSerializer(false, null, 0)]
    public class FishFarmSetFishTypeCmd(Mafi.Core.EntityId farmId, ProductProto fishProduct, FishFarmSetFishTypeCmd.FishOutputSlot outputSlot) : InputCommand
    {
        public readonly EntityId FishFarmId = farmId;
        public readonly ProductProto.ID FishProductId = fishProduct.Id;
        public readonly FishOutputSlot OutputSlot = outputSlot;
        /// <summary>
        /// This enum belongs to the command. The processor translates it into
        /// FishFarm.FishOutputSlot by comparison rather than by a numeric cast.
        /// </summary>
        public enum FishOutputSlot
        {
            TypeA,
            TypeB
        }
    }

    [GlobalDependency(RegistrationMode.AsEverything)]
    internal class FishFarmCommandsProcessor : ICommandProcessor<FishFarmToggleBaitCmd>, IAction<FishFarmToggleBaitCmd>, ICommandProcessor<FishFarmSetBaitProductCmd>, IAction<FishFarmSetBaitProductCmd>, ICommandProcessor<FishFarmSetFishTypeCmd>, IAction<FishFarmSetFishTypeCmd>
    {
        private readonly IEntitiesManager m_entitiesManager;
        private readonly ProtosDb m_protosDb;

        public FishFarmCommandsProcessor(IEntitiesManager entitiesManager, ProtosDb protosDb)
        {
            this.m_entitiesManager = entitiesManager;
            this.m_protosDb = protosDb;
        }

        /// <summary>
        /// If the farm is missing, the command fails and no state changes. Otherwise the flag is
        /// flipped, and the new value is read back from the entity for the log line.
        /// </summary>
        public void Invoke(FishFarmToggleBaitCmd cmd)
        {
            if (!this.m_entitiesManager.TryGetEntity<FishFarm>(cmd.FishFarmId, out var entity))
            {
                Log.Warning(string.Format("[LivestockMOD] FishFarm entity '{0}' was not found.", cmd.FishFarmId));
                cmd.SetResultError(string.Format("FishFarm entity '{0}' was not found.", cmd.FishFarmId));
                return;
            }
            entity.ToggleBaitUsage();
            Log.Info(string.Format("[LivestockMOD] Toggled bait usage for FishFarm '{0}' to {1}.", cmd.FishFarmId, entity.IsBaitEnabled));
            cmd.SetResultSuccess();
        }

        public void Invoke(FishFarmSetBaitProductCmd cmd)
        {
            if (!this.m_entitiesManager.TryGetEntity<FishFarm>(cmd.FishFarmId, out var entity))
            {
                Log.Warning(string.Format("[LivestockMOD] FishFarm entity '{0}' was not found.", cmd.FishFarmId));
                cmd.SetResultError(string.Format("FishFarm entity '{0}' was not found.", cmd.FishFarmId));
                return;
            }
            // A product that is not listed in this farm prototype's BaitOptions is rejected before
            // the ProtosDb lookup. A product ID that exists in ProtosDb but is absent from
            // BaitOptions still fails here.
            if (!entity.Prototype.BaitOptions.Any(b => b.Product.Id == cmd.BaitProductId))
            {
                Log.Warning(string.Format("[LivestockMOD] Invalid bait product '{0}' for FishFarm '{1}'.", cmd.BaitProductId, cmd.FishFarmId));
                cmd.SetResultError(string.Format("Invalid bait product '{0}'.", cmd.BaitProductId));
                return;
            }
            Option<ProductProto> option = this.m_protosDb.Get<ProductProto>(cmd.BaitProductId);
            if (option.IsNone)
            {
                Log.Warning(string.Format("[LivestockMOD] Bait product '{0}' was not found in ProtosDb.", cmd.BaitProductId));
                cmd.SetResultError(string.Format("Bait product '{0}' was not found.", cmd.BaitProductId));
                return;
            }
            entity.SetNewBaitType(option.Value);
            Log.Info(string.Format("[LivestockMOD] Set bait product for FishFarm '{0}' to {1}.", cmd.FishFarmId, cmd.BaitProductId));
            cmd.SetResultSuccess();
        }

        public void Invoke(FishFarmSetFishTypeCmd cmd)
        {
            if (!this.m_entitiesManager.TryGetEntity<FishFarm>(cmd.FishFarmId, out var entity))
            {
                Log.Warning(string.Format("[LivestockMOD] FishFarm entity '{0}' was not found.", cmd.FishFarmId));
                cmd.SetResultError(string.Format("FishFarm entity '{0}' was not found.", cmd.FishFarmId));
                return;
            }
            // A fish product is not checked against any per-farm list. The only checks are that it
            // resolves in ProtosDb and carries a FishingProductParam.
            Option<ProductProto> option = this.m_protosDb.Get<ProductProto>(cmd.FishProductId);
            if (option.IsNone)
            {
                Log.Warning(string.Format("[LivestockMOD] Fish product '{0}' was not found in ProtosDb.", cmd.FishProductId));
                cmd.SetResultError(string.Format("Fish product '{0}' was not found.", cmd.FishProductId));
                return;
            }
            ProductProto productProto = option.Value;
            // A product without a FishingProductParam is rejected as a fish type, even when it
            // exists in ProtosDb.
            if (!productProto.GetParam<FishingProductParam>().HasValue)
            {
                Log.Warning(string.Format("[LivestockMOD] Product '{0}' is not a valid fish type.", cmd.FishProductId));
                cmd.SetResultError(string.Format("Product '{0}' is not a valid fish type.", cmd.FishProductId));
                return;
            }
            // TypeA maps to TypeA. Every other value, including an out-of-range one, maps to
            // TypeB.
            FishFarm.FishOutputSlot outputSlot = (cmd.OutputSlot == FishFarmSetFishTypeCmd.FishOutputSlot.TypeA) ? FishFarm.FishOutputSlot.TypeA : FishFarm.FishOutputSlot.TypeB;
            entity.SetNewFishType(productProto, outputSlot);
            Log.Info(string.Format("[LivestockMOD] Set fish type for FishFarm '{0}' slot {1} to {2}.", cmd.FishFarmId, outputSlot, cmd.FishProductId));
            cmd.SetResultSuccess();
        }
    }
}
