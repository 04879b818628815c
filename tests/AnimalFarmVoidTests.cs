using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using LivestockAndAgricultureMOD.Buildings;
using Mafi.Core;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Entities.Static.Layout;
using Mafi.Core.Input;
using Mafi.Core.Prototypes;
using Mafi.Serialization;
using Mafi.Unity.Ui;
using Mafi.Unity.Ui.Library.Inspectors;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class AnimalFarmVoidTests {
    private readonly LivestockExample.ModLoader m_loader = ModTestHost.Load();
    private readonly AnimalFarm m_farm;
    private readonly InputScheduler m_scheduler;

    public AnimalFarmVoidTests() {
      m_farm = (AnimalFarm)build(m_loader.ProtosDb.GetOrThrow<AnimalFarmProto>(ModIds.Buildings.CattleFarm));
      m_scheduler = m_loader.Resolver.Resolve<InputScheduler>();
    }

    private LayoutEntity build(LayoutEntityProto proto) => m_loader.Resolver.Resolve<EntitiesManager>().Build(proto);

    private AddAnimalsFromVoidCmd schedule(EntityId id, int count) {
      var cmd = new AddAnimalsFromVoidCmd(id, count);
      m_scheduler.ScheduleInputCmd(cmd);
      return cmd;
    }

    [Fact]
    public void The_fill_button_of_the_animal_farm_inspector_adds_20_animals_while_the_farm_holds_20_or_fewer() {
      var inspector = (BaseInspector<AnimalFarm>)m_loader.Resolver.Resolve<UiContext>().OpenInspector(m_farm);
      var button = inspector.TopRightButtons.OfType<ButtonIcon>().Single();
      Assert.True(button.IsEnabled);

      button.Click();
      var cmd = Assert.IsType<AddAnimalsFromVoidCmd>(m_scheduler.ScheduledCommands.Last());
      Assert.Equal((m_farm.Id, 20, true, false), (cmd.AnimalFarmId, cmd.Count, cmd.IsProcessed, cmd.HasError));
      inspector.Refresh();
      Assert.Equal((20, true), (m_farm.AnimalsCount, button.IsEnabled));

      button.Click();
      inspector.Refresh();
      Assert.Equal((40, false), (m_farm.AnimalsCount, button.IsEnabled));
      button.Click();
      Assert.Equal(40, m_farm.AnimalsCount);

      m_farm.SetPaused(true);
      m_farm.AddAnimals(-40);
      inspector.Refresh();
      Assert.False(button.IsEnabled);
    }

    [Fact]
    public void The_void_command_fails_for_an_unknown_farm_and_adds_nothing_for_no_count_or_a_full_farm() {
      var greenhouse = build(m_loader.ProtosDb.GetOrThrow<FarmProto>(new Proto.ID("GreenhouseT1")));
      Assert.True(schedule(new EntityId(-1), 20).HasError);
      Assert.True(schedule(greenhouse.Id, 20).HasError);

      int capacity = m_farm.Prototype.AnimalsCapacity;
      m_farm.AddAnimals(capacity - 5);
      foreach (int count in new[] { 0, -5 }) {
        var cmd = schedule(m_farm.Id, count);
        Assert.Equal((true, false, capacity - 5), (cmd.IsProcessed, cmd.HasError, m_farm.AnimalsCount));
      }
      // A command read back from a save or replay still names its farm and count.
      var writer = new BlobWriter();
      typeof(AddAnimalsFromVoidCmd).GetMethod("SerializeData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new AddAnimalsFromVoidCmd(m_farm.Id, 3), new object[] { writer });
      var replayed = (AddAnimalsFromVoidCmd)RuntimeHelpers.GetUninitializedObject(typeof(AddAnimalsFromVoidCmd));
      typeof(AddAnimalsFromVoidCmd).GetMethod("DeserializeData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(replayed, new object[] { new BlobReader(writer) });
      m_scheduler.ScheduleInputCmd(replayed);
      Assert.Equal((false, capacity - 2), (replayed.HasError, m_farm.AnimalsCount));
      schedule(m_farm.Id, 20);
      var full = schedule(m_farm.Id, 20);
      Assert.Equal((true, false, capacity), (full.IsProcessed, full.HasError, m_farm.AnimalsCount));
    }

    [Fact]
    public void The_void_inspector_shows_the_farm_and_its_buttons_schedule_the_host_commands() {
      var inspector = new AnimalFarmVoidInspector(m_loader.Resolver.Resolve<UiContext>());
      inspector.Show(m_farm);
      var panel = inspector.MainBody.OfType<PanelWithHeader>().Single();
      var (top, controls) = (panel.Children[0], panel.Children[1]);
      var icon = top.Children[0].OfType<Icon>().Single();
      var growth = top.Children[0].OfType<Display>().Single();
      var buffer = top.OfType<BufferWithSlider>().Single();
      var slider = buffer.SelectMany(c => c).OfType<BufferSlider>().Single();
      var moveButtons = controls.OfType<ButtonText>().ToArray();
      var fill = controls.OfType<ButtonIcon>().Single(b => !b.IsToggleable);
      Assert.Equal(("No animals", DisplayState.Warning, "+0"), (inspector.Status.Text.Value, inspector.Status.State, growth.Text.Value));
      Assert.Equal((ModIds.Products.Cow, 0, 100, false), (icon.Product.Id, buffer.Quantity.Value, buffer.Capacity.Value, slider.IsVisible));

      fill.Click();
      m_farm.IsSlaughteringEnabled = true;
      m_farm.SlaughterStep = 4;
      inspector.Refresh();
      Assert.Equal(("Working", "+2", DisplayState.Good), (inspector.Status.Text.Value, growth.Text.Value, growth.DisplayedState));
      Assert.Equal((20, 100, true, 4), (buffer.Quantity.Value, buffer.Capacity.Value, slider.IsVisible, slider.Step));

      int first = m_scheduler.ScheduledCommands.Count;
      moveButtons.ToList().ForEach(b => b.Click());
      controls.OfType<ButtonIcon>().Single(b => b.IsToggleable).Click();
      controls.OfType<Toggle>().Single().SetValueByPlayer(false);
      slider.SetStepByPlayer(3);
      var cmds = m_scheduler.ScheduledCommands.Skip(first).ToArray();
      Assert.Equal(new[] { 50, -50, -10000 }, cmds.Take(3).Cast<MoveAnimalsCmd>().Select(c => c.FarmId == m_farm.Id ? c.Count : 0));
      Assert.Equal(m_farm.Id, Assert.IsType<AnimalFarmToggleGrowthPauseCmd>(cmds[3]).FarmId);
      Assert.Null(Assert.IsType<AnimalFarmSetSlaughterLimitCmd>(cmds[4]).SlaughterStep);
      Assert.Equal(3, Assert.IsType<AnimalFarmSetSlaughterLimitCmd>(cmds[5]).SlaughterStep);
    }
  }
}
