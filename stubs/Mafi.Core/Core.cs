// Stand-in of the host game, so that the mod can run here: the plain value types, options,
// attributes and the log that the mod uses from the namespace Mafi.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mafi {

  [AttributeUsage(AttributeTargets.All)]
  public sealed class UsedImplicitlyAttribute : Attribute { }

  /// <summary>The host's log; lines are kept so that the host can print them.</summary>
  public static class Log {
    private static readonly List<string> s_lines = new List<string>();
    public static IReadOnlyList<string> Lines { get { lock (s_lines) { return s_lines.ToArray(); } } }
    public static void Info(string message) => add("INFO", message);
    public static void Warning(string message) => add("WARNING", message);
    public static void Error(string message) => add("ERROR", message);
    private static void add(string level, string message) { lock (s_lines) { s_lines.Add(level + ": " + message); } }
  }

  public struct NoneOption { }

  public static class Option {
    public static readonly NoneOption None = default;
  }

  public readonly struct Option<T> {
    private readonly T m_value;
    public bool HasValue { get; }
    public bool IsNone => !HasValue;
    public T Value => HasValue ? m_value : throw new InvalidOperationException("Option has no value.");
    public T ValueOrNull => m_value;
    private Option(T value) { m_value = value; HasValue = value != null; }
    public static Option<T> Some(T value) => new Option<T>(value);
    public static readonly Option<T> None = default;
    public static implicit operator Option<T>(T value) => new Option<T>(value);
    public static implicit operator Option<T>(NoneOption none) => default;
  }

  public static class OptionExtensions {
    public static Option<T> SomeOption<T>(this T value) => Option<T>.Some(value);
    public static Option<T> CreateOption<T>(this T value) where T : class => Option<T>.Some(value);
    public static T? AsNullable<T>(this T value) where T : struct => value;
  }

  public readonly struct ColorRgba {
    public readonly int Rgb, A;
    public static readonly ColorRgba Empty = default;
    public ColorRgba(int rgb, int a = 255) { Rgb = rgb; A = a; }
    public static explicit operator ColorRgba(int rgb) => new ColorRgba(rgb);
  }

  /// <summary>Number with a fraction; here plainly backed by a double.</summary>
  public readonly struct Fix32 : IEquatable<Fix32> {
    private readonly double m_value;
    private Fix32(double value) { m_value = value; }
    public static readonly Fix32 Zero = new Fix32(0);
    public static readonly Fix32 One = new Fix32(1);
    public static Fix32 FromInt(int value) => new Fix32(value);
    public static Fix32 FromFloat(float value) => new Fix32(value);
    public static Fix32 FromDouble(double value) => new Fix32(value);
    public bool IsPositive => m_value > 0;
    public bool IsZero => m_value == 0;
    public float ToFloat() => (float)m_value;
    public double ToDouble() => m_value;
    public int ToIntRounded() => (int)Math.Round(m_value, MidpointRounding.AwayFromZero);
    /// <summary>
    /// The 1e-9 nudge here and in ToIntFloored absorbs double rounding error, which the game's
    /// fixed-point Fix32 does not have: 2.9999999999 floors to 3 and 3.0000000001 ceils to 3.
    /// </summary>
    public int ToIntCeiled() => (int)Math.Ceiling(m_value - 1e-9);
    public int ToIntFloored() => (int)Math.Floor(m_value + 1e-9);
    public string ToStringRounded(int decimals) => Math.Round(m_value, decimals, MidpointRounding.AwayFromZero).ToString("0." + new string('#', Math.Max(1, decimals)), CultureInfo.InvariantCulture);
    public static Fix32 operator +(Fix32 a, Fix32 b) => new Fix32(a.m_value + b.m_value);
    public static Fix32 operator -(Fix32 a, Fix32 b) => new Fix32(a.m_value - b.m_value);
    public static Fix32 operator *(Fix32 a, Fix32 b) => new Fix32(a.m_value * b.m_value);
    public static Fix32 operator /(Fix32 a, Fix32 b) => new Fix32(a.m_value / b.m_value);
    public static Fix32 operator *(Fix32 a, int b) => new Fix32(a.m_value * b);
    public static Fix32 operator /(Fix32 a, int b) => new Fix32(a.m_value / b);
    public static Fix32 operator /(int a, Fix32 b) => new Fix32(a / b.m_value);
    public static bool operator <(Fix32 a, Fix32 b) => a.m_value < b.m_value;
    public static bool operator >(Fix32 a, Fix32 b) => a.m_value > b.m_value;
    public static bool operator <=(Fix32 a, Fix32 b) => a.m_value <= b.m_value;
    public static bool operator >=(Fix32 a, Fix32 b) => a.m_value >= b.m_value;
    public static bool operator ==(Fix32 a, Fix32 b) => a.m_value == b.m_value;
    public static bool operator !=(Fix32 a, Fix32 b) => a.m_value != b.m_value;
    public bool Equals(Fix32 other) => m_value == other.m_value;
    public override bool Equals(object obj) => obj is Fix32 f && Equals(f);
    public override int GetHashCode() => m_value.GetHashCode();
    public override string ToString() => m_value.ToString("0.###", CultureInfo.InvariantCulture);
  }

  public readonly struct Percent : IEquatable<Percent> {
    /// <summary>The fraction: 100 % is 1.</summary>
    public readonly Fix32 Fraction;
    private Percent(Fix32 fraction) { Fraction = fraction; }
    public static readonly Percent Zero = new Percent(Fix32.Zero);
    public static readonly Percent Hundred = new Percent(Fix32.One);
    public static Percent FromFraction(Fix32 fraction) => new Percent(fraction);
    public static Percent FromRatio(Fix32 numerator, Fix32 denominator, bool clamp = false) {
      Fix32 ratio = numerator / denominator;
      if (clamp && ratio > Fix32.One) {
        ratio = Fix32.One;
      }
      return new Percent(ratio);
    }
    public Fix32 ToFix32() => Fraction;
    public Fix32 Apply(Fix32 value) => value * Fraction;
    public static Percent operator +(Percent a, Percent b) => new Percent(a.Fraction + b.Fraction);
    public bool Equals(Percent other) => Fraction == other.Fraction;
    public override bool Equals(object obj) => obj is Percent p && Equals(p);
    public override int GetHashCode() => Fraction.GetHashCode();
  }

  public readonly struct Quantity : IEquatable<Quantity> {
    public readonly int Value;
    public Quantity(int value) { Value = value; }
    public static readonly Quantity Zero = new Quantity(0);
    public bool IsPositive => Value > 0;
    public bool IsZero => Value == 0;
    public bool IsNotPositive => Value <= 0;
    public PartialQuantity AsPartial => new PartialQuantity(Fix32.FromInt(Value));
    public Quantity Max(Quantity other) => Value >= other.Value ? this : other;
    public Quantity Min(Quantity other) => Value <= other.Value ? this : other;
    public static Quantity operator +(Quantity a, Quantity b) => new Quantity(a.Value + b.Value);
    public static Quantity operator -(Quantity a, Quantity b) => new Quantity(a.Value - b.Value);
    public static bool operator <(Quantity a, Quantity b) => a.Value < b.Value;
    public static bool operator >(Quantity a, Quantity b) => a.Value > b.Value;
    public static bool operator <=(Quantity a, Quantity b) => a.Value <= b.Value;
    public static bool operator >=(Quantity a, Quantity b) => a.Value >= b.Value;
    public static bool operator ==(Quantity a, Quantity b) => a.Value == b.Value;
    public static bool operator !=(Quantity a, Quantity b) => a.Value != b.Value;
    public bool Equals(Quantity other) => Value == other.Value;
    public override bool Equals(object obj) => obj is Quantity q && Equals(q);
    public override int GetHashCode() => Value;
    public override string ToString() => Value.ToString(CultureInfo.InvariantCulture);
    public static void Serialize(Quantity value, Serialization.BlobWriter writer) => writer.WriteInt(value.Value);
    public static Quantity Deserialize(Serialization.BlobReader reader) => new Quantity(reader.ReadInt());
  }

  public readonly struct PartialQuantity {
    public readonly Fix32 Value;
    public PartialQuantity(Fix32 value) { Value = value; }
    public static readonly PartialQuantity Zero = new PartialQuantity(Fix32.Zero);
    public static readonly PartialQuantity One = new PartialQuantity(Fix32.One);
    public bool IsZero => Value.IsZero;
    public Quantity IntegerPart => new Quantity(Value.ToIntFloored());
    public Quantity ToQuantityRounded() => new Quantity(Value.ToIntRounded());
    public PartialQuantity ScaledBy(Percent percent) => new PartialQuantity(percent.Apply(Value));
    public static PartialQuantity operator +(PartialQuantity a, PartialQuantity b) => new PartialQuantity(a.Value + b.Value);
    public static PartialQuantity operator -(PartialQuantity a, PartialQuantity b) => new PartialQuantity(a.Value - b.Value);
    public static PartialQuantity operator *(PartialQuantity a, int b) => new PartialQuantity(a.Value * b);
    public static PartialQuantity operator /(PartialQuantity a, int b) => new PartialQuantity(a.Value / b);
    public static bool operator <(PartialQuantity a, PartialQuantity b) => a.Value < b.Value;
    public static bool operator >(PartialQuantity a, PartialQuantity b) => a.Value > b.Value;
    public static bool operator <=(PartialQuantity a, PartialQuantity b) => a.Value <= b.Value;
    public static bool operator >=(PartialQuantity a, PartialQuantity b) => a.Value >= b.Value;
    public static void Serialize(PartialQuantity value, Serialization.BlobWriter writer) => writer.WriteDouble(value.Value.ToDouble());
    public static PartialQuantity Deserialize(Serialization.BlobReader reader) => new PartialQuantity(Fix32.FromDouble(reader.ReadDouble()));
  }

  /// <summary>Simulation time; a second is 10 ticks and a key frame is one tick.</summary>
  public readonly struct Duration {
    public const int TICKS_PER_SECOND = 10;
    public readonly int Ticks;
    public Duration(int ticks) { Ticks = ticks; }
    public static Duration FromKeyframes(int keyframes) => new Duration(keyframes);
    public Fix32 Seconds => Fix32.FromInt(Ticks) / TICKS_PER_SECOND;
    public static Duration operator +(Duration a, Duration b) => new Duration(a.Ticks + b.Ticks);
    public static Duration operator -(Duration a, Duration b) => new Duration(a.Ticks - b.Ticks);
  }

  /// <summary>Unity points, the settlements' currency of happiness.</summary>
  public readonly struct Upoints {
    public readonly Fix32 Value;
    public Upoints(Fix32 value) { Value = value; }
  }

  public readonly record struct Electricity(int Kw);

  public readonly record struct Computing(int TFlops) {
    public static Computing FromTFlops(int tFlops) => new Computing(tFlops);
  }

  public readonly record struct RelTile3i(int X, int Y, int Z);

  public readonly record struct RelTile3f(float X, float Y, float Z);

  /// <summary>One of the four directions, as a quarter turn count: 0 is +X, 1 is +Y, 2 is -X, 3 is -Y.</summary>
  public readonly record struct Direction90(int Quarters) {
    public static readonly Direction90 PlusX = new Direction90(0);
    public static readonly Direction90 PlusY = new Direction90(1);
    public static readonly Direction90 MinusX = new Direction90(2);
    public static readonly Direction90 MinusY = new Direction90(3);
  }

  public readonly record struct AngleDegrees1f(float Degrees);

  public sealed class Tag { }

  public readonly record struct VersionSlim(int Major, int Minor, int Patch);

  public interface IAction<in T> {
    void Invoke(T value);
  }

  public static class QuantityExtensions {
    public static Quantity Quantity(this int value) => new Quantity(value);
    public static PartialQuantity Quantity(this float value) => new PartialQuantity(Fix32.FromFloat(value));
  }

  public static class NumberExtensions {
    public static Percent Percent(this int value) => Mafi.Percent.FromFraction(Fix32.FromInt(value) / 100);
    public static Fix32 ToFix32(this int value) => Fix32.FromInt(value);
    public static Duration Seconds(this int value) => new Duration(value * Duration.TICKS_PER_SECOND);
    public static Duration Minutes(this int value) => new Duration(value * 60 * Duration.TICKS_PER_SECOND);
    public static Duration Ticks(this int value) => new Duration(value);
    public static Upoints Upoints(this Fix32 value) => new Upoints(value);
    public static Upoints Upoints(this double value) => new Upoints(Fix32.FromDouble(value));
    public static Electricity Kw(this int value) => new Electricity(value);
  }
}
