/*
 * Drives the mod's greenhouse pest control through a freshly loaded mod. The constructor builds a
 * GreenhouseT1 farm, opens its inspector and picks out the control toggle, the stored-pesticide
 * and pest bars, and the stored bar's target slider. Tests push products into named ports with
 * offer and advance days with nextDay, and they read the bars only after an inspector Refresh. The
 * first test ends by loading a second session.
 */
using System.Linq;
using Mafi;
using Mafi.Base;
using Mafi.Core.Buildings.Farms;
using Mafi.Core.Entities;
using Mafi.Core.Entities.Static;
using Mafi.Core.Game;
using Mafi.Core.Ports;
using Mafi.Core.Ports.Io;
using Mafi.Core.Products;
using Mafi.Core.Prototypes;
using Mafi.Unity.Ui;
using Mafi.Unity.Ui.Inspectors;
using Mafi.Unity.UiToolkit.Component;
using Mafi.Unity.UiToolkit.Library;
using Xunit;

namespace LivestockAndAgricultureMOD.Tests {
  public class GreenhouseTests {
    /// <summary>
    /// xUnit makes a new instance for each test, so every test loads the mod afresh. Field
    /// initializers run before the constructor body, so the loader is ready when build is called.
    /// </summary>
    private readonly LivestockExample.ModLoader m_loader = ModTestHost.Load();
    private readonly Farm m_greenhouse;
    private readonly FarmInspector m_inspector;
    private readonly ButtonIconText m_toggle;
    private readonly BufferWithSlider m_stored;
    private readonly BufferWithSlider m_pests;
    private readonly BufferSlider m_slider;

    public GreenhouseTests() {
      m_greenhouse = build("GreenhouseT1");
      m_inspector = (FarmInspector)m_loader.Resolver.Resolve<UiContext>().OpenInspector(m_greenhouse);
      m_toggle = m_inspector.TopRightButtons.OfType<ButtonIconText>().Single();
      // The body holds one panel whose single child contains the bars. The first bar is read as
      // stored pesticide and the second as pests, so their order there decides which field gets
      // which.
      var bars = m_inspector.MainBody.OfType<Panel>().Single().Single().OfType<BufferWithSlider>().ToArray();
      (m_stored, m_pests) = (bars[0], bars[1]);
      m_slider = m_stored.SelectMany(c => c).OfType<BufferSlider>().Single();
    }

    private Farm build(string id) => (Farm)m_loader.Resolver.Resolve<EntitiesManager>().Build(m_loader.ProtosDb.GetOrThrow<FarmProto>(new Proto.ID(id)));
    private ProductProto product(ProductProto.ID id) => m_loader.ProtosDb.GetOrThrow<ProductProto>(id);
    /// <summary>
    /// Returns the quantity the port did not take. For example, with the slider at step 14,
    /// offering 50 pesticide to an empty greenhouse gives back 10 and stores 40.
    /// </summary>
    private static int offer(Farm farm, ProductProto product, int quantity, char port) =>
      ((IEntityWithPorts)farm).ReceiveAsMuchAsFromPort(product.WithQuantity(quantity), new IoPortToken(port)).Value;

    private void nextDay() {
      m_loader.Resolver.Resolve<Calendar>().AdvanceDay();
      m_inspector.Refresh();
    }

    [Fact]
    public void A_greenhouse_takes_pesticide_on_its_new_port_and_pests_cut_its_harvest() {
      // The farm was built before this call and already has port D. So finding exactly one D per
      // greenhouse also shows that a repeated patch adds no second port, and farms that are not
      // greenhouses get none.
      FarmPatches.PatchGreenhousePorts(m_loader.ProtosDb);
      Assert.All(m_loader.ProtosDb.All<FarmProto>(), p => {
        Assert.Equal(p.IsGreenhouse ? 1 : 0, p.Layout.Ports.Count(t => t.Name == 'D'));
        Assert.Equal(p.IsGreenhouse ? 1 : 0, p.InputPorts.Count(t => t.Name == 'D'));
      });
      var a = m_greenhouse.GetPort('A').Template;
      var d = m_greenhouse.GetPort('D').Template;
      // D must be an input with layout char '@', one tile above A in Y and facing the same way.
      Assert.Equal((IoPortType.Input, '@', a.RelativePosition with { Y = a.RelativePosition.Y + 1 }, a.RelativeDirection),
        (d.Type, d.Spec.Shape.LayoutChar, d.RelativePosition, d.RelativeDirection));
      Assert.True(m_toggle.IsVisible);
      Assert.True(m_inspector.MainBody.Single().IsVisible);

      m_slider.SetStepByPlayer(14);
      Assert.Equal(10, offer(m_greenhouse, product(ModIds.Products.Pesticide), 50, 'D'));
      m_inspector.Refresh();
      Assert.Equal((40, 40, 14), (m_stored.Quantity.Value, m_stored.Capacity.Value, m_slider.Step));

      // The toggle is still off, so no pesticide is used while pests rise. The 300-day cap only
      // stops the loop if pests never reach 40.
      for (int day = 0; day < 300 && m_pests.Quantity.Value < 40; day++) {
        nextDay();
      }
      Assert.Equal((40, 40), (m_stored.Quantity.Value, m_pests.Quantity.Value));
      // At the full pest level of 40, planting 17 vegetables harvests only 13.
      Assert.Equal(13, m_greenhouse.Field.Plant(product(Ids.Products.Vegetables), new Quantity(17)).Harvest().Quantity.Value);

      m_toggle.Click();
      nextDay();
      Assert.True(m_toggle.IsSelected);
      // One day with control on spends one pesticide (40 to 39) and halves the pests (40 to 20).
      Assert.Equal((39, 20), (m_stored.Quantity.Value, m_pests.Quantity.Value));

      // A second save loaded in the same session starts its greenhouse of the same id from the defaults.
      Farm again = null;
      var next = ModTestHost.Load(true, resolver => {
        again = (Farm)resolver.Instantiate(typeof(Farm), m_greenhouse.Id, resolver.Resolve<ProtosDb>().GetOrThrow<FarmProto>(new Proto.ID("GreenhouseT1")), new TileTransform(default));
        resolver.Resolve<EntitiesManager>().Add(again);
      });
      var inspector = (FarmInspector)next.Resolver.Resolve<UiContext>().OpenInspector(again);
      inspector.Refresh();
      var bars = inspector.MainBody.OfType<Panel>().Single().Single().OfType<BufferWithSlider>().ToArray();
      Assert.Equal((m_greenhouse.Id, false, 0, 0), (again.Id, inspector.TopRightButtons.OfType<ButtonIconText>().Single().IsSelected, bars[0].Quantity.Value, bars[1].Quantity.Value));
    }

    [Fact]
    public void The_pesticide_port_takes_up_to_the_target_and_leaves_other_ports_and_field_farms_to_the_host() {
      var pesticide = product(ModIds.Products.Pesticide);
      var water = product(Ids.Products.Water);
      var field = build("FarmT1");
      m_slider.SetStepByPlayer(7);
      // At step 7 the target is 20 of the 40 capacity. The first 15 fit whole, only 5 of the next
      // 10 are taken, and at step 0 all 5 come back.
      Assert.Equal(0, offer(m_greenhouse, pesticide, 15, 'D'));
      Assert.Equal(5, offer(m_greenhouse, pesticide, 10, 'D'));
      m_slider.SetStepByPlayer(0);
      Assert.Equal(5, offer(m_greenhouse, pesticide, 5, 'D'));
      Assert.Equal(3, offer(m_greenhouse, water, 3, 'D'));
      m_inspector.Refresh();
      Assert.Equal(20, m_stored.Quantity.Value);

      // Port A keeps its host behaviour: it takes water and refuses pesticide. A field farm takes
      // no pesticide on D.
      Assert.Equal(0, offer(m_greenhouse, water, 3, 'A'));
      Assert.Equal(4, offer(m_greenhouse, pesticide, 4, 'A'));
      Assert.Equal(4, offer(field, pesticide, 4, 'D'));
      // Pesticide accepted on D is not counted in the farm's received quantity; only the 3 water
      // taken on A is.
      Assert.Equal((3, 0), (m_greenhouse.GetReceivedQuantity(water).Value, m_greenhouse.GetReceivedQuantity(pesticide).Value));

      var resolver = m_loader.Resolver.Resolve<FarmPortProductResolver>();
      Assert.Equal(new[] { pesticide }, resolver.GetPortProducts(m_greenhouse.Prototype, 'D'));
      Assert.Equal(new[] { water }, resolver.GetPortProducts(m_greenhouse.Prototype, 'A'));
      Assert.Empty(resolver.GetPortProducts(field.Prototype, 'D'));

      var fieldInspector = (FarmInspector)m_loader.Resolver.Resolve<UiContext>().OpenInspector(field);
      Assert.False(fieldInspector.TopRightButtons.Single().IsVisible);
      Assert.False(fieldInspector.MainBody.Single().IsVisible);
    }

    [Fact]
    public void With_control_on_and_stock_a_greenhouse_uses_one_pesticide_a_day_and_pests_stay_at_zero() {
      m_slider.SetStepByPlayer(14);
      offer(m_greenhouse, product(ModIds.Products.Pesticide), 2, 'D');
      m_toggle.Click();
      nextDay();
      // Starting from 2 pesticide, each day with control on spends one and keeps pests at 0: 2 to
      // 1, then 1 to 0.
      Assert.Equal((1, 0), (m_stored.Quantity.Value, m_pests.Quantity.Value));
      nextDay();
      Assert.Equal((0, 0), (m_stored.Quantity.Value, m_pests.Quantity.Value));
    }
  }
}
