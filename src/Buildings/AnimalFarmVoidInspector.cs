/*
 * Builds a replacement inspector panel for animal farms that shows the farm's status, animal count
 * against capacity, estimated births and the slaughter slider. It also offers buttons that move
 * animals, add animals from the void, pause growth and switch slaughtering. Each control only
 * schedules a command against the inspected entity rather than changing the farm directly, and
 * observers bound in BuildUi refresh the widgets whenever the watched farm values change. The void
 * button sends an AddAnimalsFromVoidCmd handled by its own processor.
 */
namespace LivestockAndAgricultureMOD.Buildings;

using Mafi;
using Mafi.Core;
using Mafi.Core.Input;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Products;
using Mafi.Core.Syncers;
using Mafi.Localization;
using Mafi.Unity.Ui;
using Mafi.Unity.Ui.Library;
using Mafi.Unity.Ui.Library.Inspectors;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;

/// <summary>
/// Custom inspector for AnimalFarm that replaces the base inspector.
/// Contains all original controls plus a button that fills the farm with 20 animals from the void.
/// </summary>
public class AnimalFarmVoidInspector : BaseInspector<AnimalFarm> {
    private readonly UiContext m_context;

    /// <summary>
    /// BuildUi runs once from the constructor, and all later updates come from the observers it
    /// registers.
    /// </summary>
    public AnimalFarmVoidInspector(UiContext context) : base(context) {
        m_context = context;
        BuildUi();
    }

    private void BuildUi() {
        // Status update
        this.Observe(() => Entity.CurrentState).Do(state => {
            // States without a case here leave the status indicator as it was last set.
            switch (state) {
                case AnimalFarm.State.Paused: Status.AsPaused(); break;
                case AnimalFarm.State.Working: Status.AsWorking(); break;
                case AnimalFarm.State.NoWorkers: Status.AsNoWorkers(); break;
                case AnimalFarm.State.NoFood: Status.As(Mafi.Core.Tr.EntityStatus__AnimalFarm_NoFood, DisplayState.Bad); break;
                case AnimalFarm.State.NoWater: Status.As(Mafi.Core.Tr.EntityStatus__Farm_NoWater, DisplayState.Bad); break;
                case AnimalFarm.State.NoAnimals: Status.As(Mafi.Core.Tr.EntityStatus__AnimalFarm_NoAnimals, DisplayState.Warning); break;
                case AnimalFarm.State.FullOutput: Status.AsFullOutput(); break;
            }
        });

        // Buffer with animal icon and growth display
        var buffer = new BufferWithSlider();
        var slaughterSlider = buffer.AddAnimalSlaughterSlider();
        slaughterSlider.OnValueChanged(step => {
            // The slider's step is passed straight to the slaughter limit command, so the farm's
            // stored limit only changes once that command is processed.
            ScheduleCommand(new AnimalFarmSetSlaughterLimitCmd(Entity, step));
        });

        var animalGrowth = new Display().Large()
            .Tooltip(Mafi.Core.Tr.AnimalFarm_AnimalsBornEst.AppendPer60());

        var animalIcon = new Icon().Size(44.px());

        // Add/Remove animals - 50 per click
        var numberToMove = 50;

        // Add components
        var panel = AddPanelWithHeader(c => {c.Gap(2.pt());},
            new Row(2.pt()) {
                new Column {
                    c => {c.AlignItemsCenter().Gap(1.pt());},
                    animalIcon,
                    animalGrowth
                },
                buffer
            },
            new Row {
                c => {c.JustifyItemsCenter().Gap(2.pt());},
                new ButtonText($"+ {numberToMove}".AsLoc())
                    .Compact()
                    .Tooltip(Mafi.Core.Tr.AnimalFarm_AddAnimals_Tooltip)
                    .OnClick(() => {
                        // The same MoveAnimalsCmd serves adding and removing, and the sign of the
                        // count decides the direction, +50 here and -50 on the next button.
                        ScheduleCommand(new MoveAnimalsCmd(Entity, numberToMove));
                    })
                    .ObserveEnabled(() => Entity.IsEnabled),
                new ButtonText($"- {numberToMove}".AsLoc())
                    .Compact()
                    .Tooltip(Mafi.Core.Tr.AnimalFarm_RemoveAnimals_Tooltip)
                    .OnClick(() => {
                        ScheduleCommand(new MoveAnimalsCmd(Entity, -numberToMove));
                    }),
                new ButtonText(Mafi.Core.Tr.AnimalFarm_RemoveAllAnimals)
                    .Compact()
                    .Tooltip(Mafi.Core.Tr.AnimalFarm_RemoveAnimals_Tooltip)
                    .OnClick(() => {
                        // This button reuses MoveAnimalsCmd with a fixed count of -10000.
                        ScheduleCommand(new MoveAnimalsCmd(Entity, -10000));
                    }),
                new VerticalDivider(),
                new ButtonIcon(
                    "Assets/Unity/UserInterface/General/KeepFull.svg",
                    null)
                    .Compact()
                    .Tooltip(ModTranslation.LocCompat.Str(
                        "FillFromVoid_Tooltip",
                        "Add 20 animals from void. Only works when no animals are available from other farms."))
                    .OnClick(() => {
                        // m_fillCount is read when the button is clicked, and its field
                        // initializer runs before the constructor body, so BuildUi already sees
                        // the value 20.
                        ScheduleCommand(new AddAnimalsFromVoidCmd(Entity.Id, m_fillCount));
                    })
                    .ObserveEnabled(() => Entity.IsEnabled && Entity.AnimalsCount <= m_fillCount),
                new VerticalDivider(),
                new ButtonIcon(
                    "Assets/Unity/UserInterface/General/EnableMachine128.png",
                    null)
                    .Compact()
                    .Toggleable(true)
                    .Tooltip(Mafi.Core.Tr.AnimalFarm_PauseGrowth__Tooltip)
                    .OnClick(() => {
                        ScheduleCommand(new AnimalFarmToggleGrowthPauseCmd(Entity));
                    })
                    .ObserveSelected(() => Entity.IsGrowthPaused),
                new VerticalDivider(),
                new Toggle(true)
                    .Label(Mafi.Core.Tr.AnimalSlaughtering__Title)
                    .Tooltip(Mafi.Core.Tr.AnimalSlaughtering__Tooltip)
                    .OnValueChanged(isOn => {
                        // The new toggle value is ignored, and a null slaughter limit is sent
                        // instead, so the farm's own command handling decides the result shown
                        // through ObserveValue.
                        ScheduleCommand(new AnimalFarmSetSlaughterLimitCmd(Entity, null));
                    })
                    .ObserveValue(() => Entity.IsSlaughteringEnabled)
            });
        panel.Title(Mafi.Core.Tr.AnimalFarm_Title, Mafi.Core.Tr.AnimalFarm_TitleTooltip);

        // Sync updates
        this.Observe(() => Entity.AnimalsBornPerMonth).Do(bornPerMonth => {
            // The birth estimate is prefixed with a plus sign and rounded to one decimal place,
            // and it is marked Good only when positive, otherwise Neutral.
            animalGrowth.Value(("+" + bornPerMonth.ToStringRounded(1)).AsLoc())
                .State(bornPerMonth.IsPositive ? DisplayState.Good : DisplayState.Neutral);
        });

        // Chaining the observers runs one callback whenever any of the three values changes, so
        // the icon and the buffer bar stay consistent with each other.
        this.Observe(() => Entity.Prototype.Animal)
            .Observe(() => Entity.AnimalsCount)
            .Observe(() => Entity.Prototype.AnimalsCapacity)
            .Do((animal, quantity, capacity) => {
                animalIcon.Value(animal);
                buffer.Values(quantity.Quantity(), capacity.Quantity());
            });

        this.Observe(() => Entity.SlaughterStep)
            .Observe(() => Entity.Prototype.AnimalsCapacity)
            .Observe(() => Entity.IsSlaughteringEnabled)
            .Do((slaughterStep, capacity, isSlaughteringEnabled) => {
                // The slider is hidden, not removed, while slaughtering is off, so its value keeps
                // updating in the background.
                slaughterSlider.Value(slaughterStep, capacity.Quantity());
                slaughterSlider.Visible(isSlaughteringEnabled);
            });
    }

    /// <summary>
    /// Used both as the count sent from the void button and as the animal count above which that
    /// button is disabled.
    /// </summary>
    private int m_fillCount = 20; // Number of animals to spawn
}
