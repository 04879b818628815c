/*
 * Lets a player add animals to an animal farm without taking them from anywhere else, by carrying
 * a farm id and a count in a serializable input command. The UI schedules the command and the
 * registered processor later resolves the farm through the entities manager and calls its
 * AddAnimals method. A missing farm makes the command fail, while a zero or negative count
 * succeeds without changing anything.
 */
namespace LivestockAndAgricultureMOD.Buildings;

using Mafi;
using Mafi.Core;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Input;
using Mafi.Serialization;

/// <summary>
/// Command to add animals from void to farm.
/// </summary>
[GenerateSerializer]
public class AddAnimalsFromVoidCmd : InputCommand {
    public readonly EntityId AnimalFarmId;
    public readonly int Count;
    
    public AddAnimalsFromVoidCmd(EntityId farmId, int count) {
        AnimalFarmId = farmId;
        Count = count;
    }
    
    protected override void SerializeData(BlobWriter writer) {
        base.SerializeData(writer);
        // The id and the count must be read in DeserializeData in the same order they are written
        // here, or the count would be read from the id's bytes.
        EntityId.Serialize(AnimalFarmId, writer);
        writer.WriteInt(Count);
    }
    
    protected override void DeserializeData(BlobReader reader) {
        base.DeserializeData(reader);
        // SetField is used because both fields are readonly and cannot be assigned outside the
        // constructor.
        reader.SetField(this, nameof(AnimalFarmId), EntityId.Deserialize(reader));
        reader.SetField(this, nameof(Count), reader.ReadInt());
    }
}

/// <summary>
/// Processor for AddAnimalsFromVoidCmd - adds animals from void to farm.
/// </summary>
[GlobalDependency(RegistrationMode.AsEverything, false, false)]
public class AddAnimalsFromVoidCommandProcessor : ICommandProcessor<AddAnimalsFromVoidCmd> {
    private readonly IEntitiesManager m_entitiesManager;
    
    public AddAnimalsFromVoidCommandProcessor(IEntitiesManager entitiesManager) {
        m_entitiesManager = entitiesManager;
    }

    public void Invoke(AddAnimalsFromVoidCmd cmd) {
        // An id that no longer resolves to an AnimalFarm, for example a demolished building, ends
        // the command with an error result.
        if (!m_entitiesManager.TryGetEntity<AnimalFarm>(cmd.AnimalFarmId, out AnimalFarm? farm)) {
            cmd.SetResultError($"Failed to get farm with ID {cmd.AnimalFarmId}.");
            return;
        }
        
        // Counts of zero or less are reported as success so that the caller sees no error, and
        // AddAnimals is never called with them.
        if (cmd.Count <= 0) {
            cmd.SetResultSuccess();
            return;
        }
        
        // Use public AddAnimals method to add animals
        int added = farm.AddAnimals(cmd.Count);
        // Nothing is logged when the farm accepted none of the animals.
        if (added > 0) {
            Mafi.Log.Info($"[LivestockMOD] Added {added} animals from void to farm {cmd.AnimalFarmId}");
        }
        
        cmd.SetResultSuccess();
    }
}
