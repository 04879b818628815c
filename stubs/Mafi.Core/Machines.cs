// Stand-in of the host game, so that the mod can run here: machines, recipes, their builders and
// animation parameters.
using System.Collections.Generic;
using Mafi.Collections.ImmutableCollections;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Animations;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Mods;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Localization;

namespace Mafi.Core.Entities.Animations {

  public sealed class AnimationWithPauseParams {
    public enum Mode { PauseAtFirstFrameAtEnd }
  }

  public sealed class AnimationParams {
    private AnimationParams() { }

    /// <summary>
    /// Both factories ignore every argument and return an empty object, so a machine gets no
    /// animation from them here, unlike the game, which plays the animation they describe.
    /// </summary>
    public static AnimationParams RepeatTimes(Duration period, int times, bool changeSpeedToFit, Percent speedMultiplier, Duration startOffset, string stateName) {
      return new AnimationParams();
    }

    public static AnimationParams PlayOnceAndPauseAt(Duration period, AnimationWithPauseParams.Mode mode, Duration pauseAt, Duration startOffset, Percent speedMultiplier, string stateName) {
      return new AnimationParams();
    }
  }
}

namespace Mafi.Core.Factory.Machines {

  public sealed class MachineProto : LayoutEntityProto {
    public new readonly record struct ID(string Value) {
      public static implicit operator Proto.ID(ID id) => new Proto.ID(id.Value);
      public override string ToString() => Value;
    }

    public new ID Id => new ID(base.Id.Value);
    public readonly Electricity ElectricityConsumed;

    public MachineProto(ID id, Str strings, EntityLayout layout, EntityCosts costs, Electricity electricityConsumed, Gfx graphics)
        : base(id, strings, layout, costs, graphics) {
      ElectricityConsumed = electricityConsumed;
    }
  }

  /// <summary>A built machine.</summary>
  public class Machine : LayoutEntity {
    public Machine(EntityId id, MachineProto proto, TileTransform transform, EntityContext context) : base(id, proto, transform, context) { }
  }

  public sealed class MachineProtoBuilder {
    private readonly ProtoRegistrator m_registrator;
    public MachineProtoBuilder(ProtoRegistrator registrator) { m_registrator = registrator; }

    public State Start(string name, MachineProto.ID id, string translationComment) => new State(m_registrator, name, id);

    public sealed class State : ProtoBuilderState<State> {
      private readonly MachineProto.ID m_id;
      private EntityCostsTpl m_costs;
      private Electricity m_electricity;
      private Proto.ID[] m_categories = new Proto.ID[0];
      private string[] m_layout;
      private string m_prefabPath;
      private Option<string> m_iconPath;

      internal State(ProtoRegistrator registrator, string name, MachineProto.ID id) : base(registrator, new LocStr(name)) {
        m_id = id;
      }

      /// <summary>
      /// Description, computing consumption and animation parameters are dropped in this stub:
      /// their setters return the state unchanged, while the game keeps them on the built machine.
      /// </summary>
      public State Description(string shortDescription, string description) => this;
      public State SetCost(EntityCostsTpl costs, bool useDefaultPriority = true) { m_costs = costs; return this; }
      public State SetElectricityConsumption(Electricity electricity) { m_electricity = electricity; return this; }
      public State SetComputingConsumption(Computing computing) => this;
      public State SetCategories(params Proto.ID[] categories) { m_categories = categories; return this; }
      public State SetLayout(params string[] layout) { m_layout = layout; return this; }
      public State SetPrefabPath(string path) { m_prefabPath = path; return this; }
      public State SetCustomIconPath(string path) { m_iconPath = path; return this; }
      public State SetAnimationParams(AnimationParams animation) => this;

      public MachineProto BuildAndAdd() {
        var layout = Registrator.LayoutParser.ParseLayoutOrThrow(new EntityLayoutParams(), m_layout);
        var gfx = new LayoutEntityProto.Gfx(m_prefabPath, customIconPath: m_iconPath, categories: Registrator.GetCategoriesProtos(m_categories));
        var proto = new MachineProto(m_id, Proto.CreateStr(m_id, NameText), layout, m_costs.MapToEntityCosts(Registrator), m_electricity, gfx);
        return Registrator.PrototypesDb.Add(proto);
      }
    }
  }
}

namespace Mafi.Core.Factory.Recipes {
  using Mafi.Core.Factory.Machines;

  public sealed class RecipeProto : Proto {
    public new readonly record struct ID(string Value) {
      public static implicit operator Proto.ID(ID id) => new Proto.ID(id.Value);
      public override string ToString() => Value;
    }

    /// <summary>A product with its quantity, and the port letters it may use ("*" for any).</summary>
    public sealed record Part(ProductProto Product, Quantity Quantity, string Ports);

    public new ID Id => new ID(base.Id.Value);
    public readonly MachineProto Machine;
    public readonly ImmutableArray<Part> Inputs;
    public readonly ImmutableArray<Part> Outputs;
    public readonly Duration Duration;

    public RecipeProto(ID id, Str strings, MachineProto machine, ImmutableArray<Part> inputs, ImmutableArray<Part> outputs, Duration duration)
        : base(id, strings) {
      Machine = machine;
      Inputs = inputs;
      Outputs = outputs;
      Duration = duration;
    }
  }

  public sealed class RecipeProtoBuilder {
    private readonly ProtoRegistrator m_registrator;
    public RecipeProtoBuilder(ProtoRegistrator registrator) { m_registrator = registrator; }

    public State Start(string name, RecipeProto.ID id, MachineProto machine) => new State(m_registrator, name, id, machine);

    public State Start(RecipeProto.ID id) => new State(m_registrator, id.Value, id, null);

    public class State : ProtoBuilderState<State> {
      private readonly RecipeProto.ID m_id;
      private readonly MachineProto m_machine;
      private readonly List<RecipeProto.Part> m_inputs = new List<RecipeProto.Part>();
      private readonly List<RecipeProto.Part> m_outputs = new List<RecipeProto.Part>();
      private Duration m_duration;

      internal State(ProtoRegistrator registrator, string name, RecipeProto.ID id, MachineProto machine) : base(registrator, new LocStr(name)) {
        m_id = id;
        m_machine = machine;
      }

      private ProductProto product(ProductProto.ID id) => Registrator.PrototypesDb.GetOrThrow<ProductProto>(id);

      public State AddInput(string ports, ProductProto.ID product, Quantity quantity) => AddInput(ports, this.product(product), quantity);
      public State AddInput(string ports, ProductProto product, Quantity quantity) { m_inputs.Add(new RecipeProto.Part(product, quantity, ports)); return this; }
      public State AddOutput(string ports, ProductProto.ID product, Quantity quantity) => AddOutput(ports, this.product(product), quantity);
      public State AddOutput(string ports, ProductProto product, Quantity quantity) { m_outputs.Add(new RecipeProto.Part(product, quantity, ports)); return this; }
      public State SetDuration(Duration duration) { m_duration = duration; return this; }

      public RecipeProto BuildAndAdd() {
        var recipe = new RecipeProto(m_id, Proto.CreateStr(m_id, NameText), m_machine, m_inputs.ToImmutableArray(), m_outputs.ToImmutableArray(), m_duration);
        Registrator.PrototypesDb.Add(recipe);
        return recipe;
      }
    }
  }

  public static class RecipeProtoBuilderExtensions {
    public static T AddInput<T>(this T state, int quantity, ProductProto.ID product, string arg_name = "*") where T : RecipeProtoBuilder.State {
      state.AddInput(arg_name, product, quantity.Quantity());
      return state;
    }

    /// <summary>
    /// The hideInUi argument is ignored, so such an output is never hidden, unlike the game, which
    /// keeps it out of the recipe's display.
    /// </summary>
    public static T AddOutput<T>(this T state, int quantity, ProductProto.ID product, string arg_name = "*", bool hideInUi = false) where T : RecipeProtoBuilder.State {
      state.AddOutput(arg_name, product, quantity.Quantity());
      return state;
    }
  }
}
