// Stand-in of the host game's UI, so that the mod can run here: components keep their state and
// handlers; a refresh runs the observers, and a click or a value change calls the handler.
using System;
using System.Collections;
using System.Collections.Generic;
using Mafi.Core.Products;
using Mafi.Core.Syncers;
using Mafi.Localization;

namespace Mafi.Unity.UiToolkit.Component {

  public readonly record struct Px(float Value);

  public static class UnitExtensions {
    public static Px px(this int value) => new Px(value);
    public static Px pt(this int value) => new Px(value * 4);
  }

  public class UiComponent : IEnumerable<UiComponent> {
    private readonly List<UiComponent> m_children = new List<UiComponent>();
    private readonly List<Action> m_observers = new List<Action>();
    internal Action OnClickAction;
    public IReadOnlyList<UiComponent> Children => m_children;
    public bool IsVisible { get; internal set; } = true;
    public bool IsEnabled { get; internal set; } = true;
    public bool IsSelected { get; internal set; }
    public bool IsToggleable { get; internal set; }

    public void Add(UiComponent child) => m_children.Add(child);

    /// <summary>Runs the observers of this component and of its children.</summary>
    public void Refresh() {
      m_observers.ForEach(o => o());
      m_children.ForEach(c => c.Refresh());
    }

    /// <summary>The player's click: the handler runs while the component is enabled.</summary>
    public void Click() {
      if (IsEnabled) {
        OnClickAction?.Invoke();
      }
    }

    internal void AddObserver(Action observer) => m_observers.Add(observer);

    public Syncer<T> Observe<T>(Func<T> getter) => new Syncer<T>(AddObserver, getter);

    public IEnumerator<UiComponent> GetEnumerator() => m_children.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => m_children.GetEnumerator();
  }

  public static class UiComponentExtensions {
    public static T Tooltip<T>(this T c, LocStrFormatted tooltip) where T : UiComponent => c;
    public static T OnClick<T>(this T c, Action onClick) where T : UiComponent { c.OnClickAction = onClick; return c; }
    public static T Visible<T>(this T c, bool isVisible) where T : UiComponent { c.IsVisible = isVisible; return c; }
    public static T Compact<T>(this T c) where T : UiComponent => c;
    public static T FlexBasis<T>(this T c, Percent basis) where T : UiComponent => c;
    public static T Gap<T>(this T c, Px gap) where T : UiComponent => c;
    public static T Size<T>(this T c, Px size) where T : UiComponent => c;
    public static T AlignItemsCenter<T>(this T c) where T : UiComponent => c;
    public static T AlignItemsStretch<T>(this T c) where T : UiComponent => c;
    public static T JustifyItemsCenter<T>(this T c) where T : UiComponent => c;
    public static T Toggleable<T>(this T c, bool isToggleable = true) where T : UiComponent { c.IsToggleable = isToggleable; return c; }


    public static T ObserveEnabled<T>(this T c, Func<bool> isEnabled) where T : UiComponent {
      c.AddObserver(() => c.IsEnabled = isEnabled());
      return c;
    }

    public static T ObserveSelected<T>(this T c, Func<bool> isSelected) where T : UiComponent {
      c.AddObserver(() => c.IsSelected = isSelected());
      return c;
    }

    /// <summary>The visibility follows the getter whenever the owner is refreshed.</summary>
    public static T ObserveVisible<T>(this T c, UiComponent owner, Func<bool> isVisible) where T : UiComponent {
      owner.AddObserver(() => c.IsVisible = isVisible());
      return c;
    }
  }

  public class Row : UiComponent {
    public Row(Px? gap = null, Px? padding = null, string name = null) { }
    public void Add(Action<Row> style) => style(this);
  }

  public class Column : UiComponent {
    public void Add(Action<Column> style) => style(this);
  }

  public class ButtonText : UiComponent {
    public ButtonText(LocStrFormatted text) { }
  }

  public class ButtonIcon : UiComponent {
    public ButtonIcon(string iconPath, LocStrFormatted? text = null) { }
  }

  public class ButtonIconText : ButtonIcon {
    public ButtonIconText(string iconPath, LocStrFormatted text) : base(iconPath, text) { }
  }

  public class VerticalDivider : UiComponent { }

  public class Icon : UiComponent {
    public ProductProto Product { get; private set; }
    public Icon Value(ProductProto product) { Product = product; return this; }
  }

  public class Toggle : UiComponent {
    private Action<bool> m_onValueChanged;

    public bool IsOn { get; private set; }

    public Toggle(bool isOn = false) { IsOn = isOn; }

    public Toggle Label(LocStrFormatted label) => this;
    public Toggle OnValueChanged(Action<bool> onValueChanged) { m_onValueChanged = onValueChanged; return this; }
    public Toggle ObserveValue(Func<bool> isOn) {
      AddObserver(() => IsOn = isOn());
      return this;
    }

    /// <summary>The player's change of the toggle.</summary>
    public void SetValueByPlayer(bool isOn) {
      IsOn = isOn;
      m_onValueChanged?.Invoke(isOn);
    }
  }
}

namespace Mafi.Unity.UiToolkit.Library {
  using Mafi.Unity.UiToolkit.Component;

  public enum DisplayState { Neutral, Good, Warning, Bad }

  public class Display : UiComponent {
    public LocStrFormatted Text { get; private set; }
    public DisplayState DisplayedState { get; private set; }
    public Display Large() => this;
    public Display Value(LocStrFormatted text) { Text = text; return this; }
    public Display State(DisplayState state) { DisplayedState = state; return this; }
  }

  public class Panel : Column { }

  public class PanelWithHeader : Panel {
    public PanelWithHeader Title(LocStrFormatted title, LocStrFormatted tooltip) => this;
  }

  public class BufferSlider : UiComponent {
    private Action<int> m_onValueChanged;
    public int Step { get; private set; }

    public BufferSlider(bool showLabel, bool showValue, bool isInteractive, Func<int, LocStrFormatted> label, int stepsCount, Func<int, LocStrFormatted> tooltip = null) { }

    public BufferSlider StyleAsSoilFertility() => this;
    public BufferSlider ProductIcon(string iconPath) => this;
    public BufferSlider OnValueChanged(Action<int> onValueChanged) { m_onValueChanged = onValueChanged; return this; }
    public BufferSlider Value(int step, Quantity max) { Step = step; return this; }

    /// <summary>The player's move of the slider.</summary>
    public void SetStepByPlayer(int step) {
      Step = step;
      m_onValueChanged?.Invoke(step);
    }
  }

  /// <summary>A bar of a stored quantity against a capacity, with a column of sliders under it.</summary>
  public class BufferWithSlider : UiComponent {
    private readonly Column m_slidersColumn = new Column();
    public Quantity Quantity { get; private set; }
    public Quantity Capacity { get; private set; }

    public BufferWithSlider(bool showProductName = true, bool showCapacity = true) {
      Add(m_slidersColumn);
    }

    public BufferWithSlider ProductName(LocStrFormatted name) => this;
    public BufferWithSlider Values(Quantity quantity, Quantity capacity) { Quantity = quantity; Capacity = capacity; return this; }
    public BufferWithSlider Values(int quantity, int capacity) => Values(new Quantity(quantity), new Quantity(capacity));

    public BufferSlider AddAnimalSlaughterSlider() {
      var slider = new BufferSlider(true, true, true, step => new LocStrFormatted("Slaughter limit"), 10);
      m_slidersColumn.Add(slider);
      return slider;
    }
  }
}
