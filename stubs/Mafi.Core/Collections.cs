// Stand-in of the host game, so that the mod can run here: the collections the mod uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Mafi.Serialization;

namespace Mafi.Collections {

  public class Lyst<T> : List<T> {
    public Lyst() { }
    public Lyst(IEnumerable<T> items) : base(items) { }
  }

  public class Dict<TKey, TValue> : Dictionary<TKey, TValue> { }
}

namespace Mafi.Collections.ImmutableCollections {

  public static class ImmutableArray {
    public static ImmutableArray<T> Create<T>(params T[] items) => new ImmutableArray<T>((T[])items.Clone());
  }

  public static class ImmutableArrayExtensions {
    public static ImmutableArray<T> ToImmutableArray<T>(this IEnumerable<T> items) => new ImmutableArray<T>(items.ToArray());
  }

  /// <summary>An array that is never changed; Add and AddRange answer a new one.</summary>
  public readonly struct ImmutableArray<T> : IEnumerable<T> {
    private readonly T[] m_items;
    public static readonly ImmutableArray<T> Empty = new ImmutableArray<T>(Array.Empty<T>());

    internal ImmutableArray(T[] items) { m_items = items; }

    private T[] items => m_items ?? Array.Empty<T>();
    public int Length => items.Length;
    public T this[int index] => items[index];

    public ImmutableArray<T> Add(T item) => new ImmutableArray<T>(items.Append(item).ToArray());
    public ImmutableArray<T> AddRange(IEnumerable<T> more) => new ImmutableArray<T>(items.Concat(more).ToArray());
    public bool Any(Func<T, bool> predicate) => items.Any(predicate);

    public Enumerator GetEnumerator() => new Enumerator(items);
    IEnumerator<T> IEnumerable<T>.GetEnumerator() => ((IEnumerable<T>)items).GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

    public struct Enumerator {
      private readonly T[] m_array;
      private int m_index;
      internal Enumerator(T[] array) { m_array = array; m_index = -1; }
      public T Current => m_array[m_index];
      public bool MoveNext() => ++m_index < m_array.Length;
    }

    public static void Serialize(ImmutableArray<T> value, BlobWriter writer) {
      writer.WriteInt(value.Length);
      foreach (T item in value.items) {
        writer.WriteGeneric(item);
      }
    }

    public static ImmutableArray<T> Deserialize(BlobReader reader) {
      var result = new T[reader.ReadInt()];
      for (int i = 0; i < result.Length; i++) {
        result[i] = reader.ReadGenericAs<T>();
      }
      return new ImmutableArray<T>(result);
    }
  }
}
