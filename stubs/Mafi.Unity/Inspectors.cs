// Stand-in of the host game's UI, so that the mod can run here: the UI context, the inspectors of
// entities and their status line.
using System;
using System.Runtime.CompilerServices;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Input;
using Mafi.Localization;
using Mafi.Unity.Ui.Inspectors;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;

namespace Mafi.Unity.Ui {

  [GlobalDependency(RegistrationMode.AsSelf)]
  public sealed class UiContext {
    public readonly IInputScheduler InputScheduler;
    public UiContext(IInputScheduler inputScheduler) { InputScheduler = inputScheduler; }

    /// <summary>Shows the host's inspector of an entity, as a click on it does.</summary>
    public UiComponent OpenInspector(IEntity entity) {
      switch (entity) {
        case AnimalFarm animalFarm:
          return new AnimalFarmInspector(this).Show(animalFarm);
        case Farm farm:
          return new FarmInspector(this).Show(farm);
        default:
          throw new NotSupportedException($"No inspector for {entity.GetType().Name}.");
      }
    }
  }
}

namespace Mafi.Unity.Ui.Library {

  public sealed class StatusDisplay : UiComponent {
    public LocStrFormatted Text { get; private set; }
    public DisplayState State { get; private set; }

    public void As(LocStrFormatted text, DisplayState state) {
      Text = text;
      State = state;
    }

    public void AsPaused() => As(new LocStrFormatted("Paused"), DisplayState.Warning);
    public void AsWorking() => As(new LocStrFormatted("Working"), DisplayState.Good);
    public void AsNoWorkers() => As(new LocStrFormatted("No workers"), DisplayState.Bad);
    public void AsFullOutput() => As(new LocStrFormatted("Full output"), DisplayState.Warning);
  }
}

namespace Mafi.Unity.Ui.Library.Inspectors {

  public abstract class BaseInspector<T> : Column where T : class, IEntity {
    private readonly UiContext m_context;
    public T Entity { get; private set; }
    public StatusDisplay Status { get; } = new StatusDisplay();
    public Row TopRightButtons { get; } = new Row();
    public Column MainBody { get; } = new Column();

    protected BaseInspector(UiContext context) {
      m_context = context;
      Add(Status);
      Add(TopRightButtons);
      Add(MainBody);
    }

    /// <summary>Shows the entity and refreshes the inspector.</summary>
    public BaseInspector<T> Show(T entity) {
      Entity = entity;
      Refresh();
      return this;
    }

    public void ScheduleCommand(InputCommand cmd) => m_context.InputScheduler.ScheduleInputCmd(cmd);

    public Panel AddPanel(UiComponent content) {
      var panel = new Panel();
      panel.Add(content);
      MainBody.Add(panel);
      return panel;
    }

    public PanelWithHeader AddPanelWithHeader(Action<PanelWithHeader> style, params UiComponent[] children) {
      var panel = new PanelWithHeader();
      style(panel);
      foreach (UiComponent child in children) {
        panel.Add(child);
      }
      MainBody.Add(panel);
      return panel;
    }
  }
}

namespace Mafi.Unity.Ui.Inspectors {
  using Mafi.Unity.Ui.Library.Inspectors;

  public class FarmInspector : BaseInspector<Farm> {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public FarmInspector(UiContext context) : base(context) {
      Observe(() => Entity.IsEnabled).Do(isEnabled => {
        if (isEnabled) { Status.AsWorking(); } else { Status.AsPaused(); }
      });
    }
  }

  internal class AnimalFarmInspector : BaseInspector<AnimalFarm> {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public AnimalFarmInspector(UiContext context) : base(context) {
      var animals = new BufferWithSlider();
      AddPanel(animals);
      Observe(() => Entity.AnimalsCount).Do(count => animals.Values(count, Entity.Prototype.AnimalsCapacity));
    }
  }
}

namespace Mafi.Unity.UiLibrary {
  /// <summary>Holds a namespace that the mod imports and uses no type of.</summary>
  public static class UiLibraryNamespace { }
}

namespace Mafi.Unity.InputControl.Blueprints {
  /// <summary>Holds a namespace that the mod imports and uses no type of.</summary>
  public static class BlueprintsNamespace { }
}
