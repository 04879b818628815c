// Stand-in of the host game, so that the mod can run here: syncers read observed values on each
// refresh and run their action when a value has changed.
using System;
using System.Collections.Generic;

namespace Mafi.Core.Syncers {

  public sealed class Syncer<T1> {
    private readonly Action<Action> m_register;
    private readonly Func<T1> m_getter1;

    public Syncer(Action<Action> register, Func<T1> getter1) {
      m_register = register;
      m_getter1 = getter1;
    }

    public Syncer<T1, T2> Observe<T2>(Func<T2> getter2) => new Syncer<T1, T2>(m_register, m_getter1, getter2);

    public void Do(Action<T1> action) => Syncer.Register(m_register, () => new object[] { m_getter1() }, v => action((T1)v[0]));
  }

  public sealed class Syncer<T1, T2> {
    private readonly Action<Action> m_register;
    private readonly Func<T1> m_getter1;
    private readonly Func<T2> m_getter2;

    public Syncer(Action<Action> register, Func<T1> getter1, Func<T2> getter2) {
      m_register = register;
      m_getter1 = getter1;
      m_getter2 = getter2;
    }

    public Syncer<T1, T2, T3> Observe<T3>(Func<T3> getter3) => new Syncer<T1, T2, T3>(m_register, m_getter1, m_getter2, getter3);
  }

  public sealed class Syncer<T1, T2, T3> {
    private readonly Action<Action> m_register;
    private readonly Func<T1> m_getter1;
    private readonly Func<T2> m_getter2;
    private readonly Func<T3> m_getter3;

    public Syncer(Action<Action> register, Func<T1> getter1, Func<T2> getter2, Func<T3> getter3) {
      m_register = register;
      m_getter1 = getter1;
      m_getter2 = getter2;
      m_getter3 = getter3;
    }

    public void Do(Action<T1, T2, T3> action) =>
      Syncer.Register(m_register, () => new object[] { m_getter1(), m_getter2(), m_getter3() }, v => action((T1)v[0], (T2)v[1], (T3)v[2]));
  }

  internal static class Syncer {
    /// <summary>The action runs on the first refresh and then whenever a value differs from the last one.</summary>
    internal static void Register(Action<Action> register, Func<object[]> read, Action<object[]> action) {
      object[] last = null;
      register(() => {
        object[] values = read();
        bool changed = last == null;
        for (int i = 0; !changed && i < values.Length; i++) {
          changed = !EqualityComparer<object>.Default.Equals(values[i], last[i]);
        }
        if (changed) {
          last = values;
          action(values);
        }
      });
    }
  }
}
