// Stand-in of the host game, so that the mod can run here: dependency injection with constructor
// injection, one instance per registered class.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Mafi.Collections.ImmutableCollections;

namespace Mafi {

  public enum RegistrationMode { AsSelf, AsAllInterfaces, AsEverything }

  /// <summary>Marks a class that the host registers as a global dependency.</summary>
  [AttributeUsage(AttributeTargets.Class)]
  public sealed class GlobalDependencyAttribute : Attribute {
    public readonly RegistrationMode Mode;
    /// <summary>
    /// This stub ignores onlyInDebug and onlyInDev, so RegisterGlobalDependencies registers a
    /// marked class in every run; in the game these flags limit registration to debug or
    /// development builds.
    /// </summary>
    public GlobalDependencyAttribute(RegistrationMode mode, bool onlyInDebug = false, bool onlyInDev = false) {
      Mode = mode;
    }
  }

  public sealed class AllImplementationsOf<T> {
    public readonly ImmutableArray<T> Implementations;
    public AllImplementationsOf(IEnumerable<T> implementations) { Implementations = implementations.ToImmutableArray(); }
  }

  public sealed class DependencyRegistration {
    internal readonly Type ImplementationType;
    internal readonly HashSet<Type> ServiceTypes = new HashSet<Type>();
    internal object Instance;
    internal DependencyRegistration(Type type) { ImplementationType = type; }

    public DependencyRegistration AsSelf() {
      ServiceTypes.Add(ImplementationType);
      return this;
    }

    public DependencyRegistration AsAllInterfaces() {
      ServiceTypes.UnionWith(ImplementationType.GetInterfaces());
      return this;
    }
  }

  public sealed class DependencyResolverBuilder {
    private readonly List<DependencyRegistration> m_registrations = new List<DependencyRegistration>();

    public DependencyRegistration RegisterDependency<T>() where T : class => register(typeof(T));

    /// <summary>Registers a ready instance as itself, its base classes and its interfaces.</summary>
    public void RegisterInstance<T>(T instance) where T : class {
      var registration = register(instance.GetType()).AsSelf().AsAllInterfaces();
      for (Type type = instance.GetType().BaseType; type != null && type != typeof(object); type = type.BaseType) {
        registration.ServiceTypes.Add(type);
      }
      registration.Instance = instance;
    }

    /// <summary>Registers each class of the assembly that is marked with GlobalDependency.</summary>
    public void RegisterGlobalDependencies(Assembly assembly) {
      foreach (Type type in assembly.GetTypes().Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition)) {
        var attribute = type.GetCustomAttribute<GlobalDependencyAttribute>();
        if (attribute == null) {
          continue;
        }
        var registration = register(type);
        if (attribute.Mode != RegistrationMode.AsAllInterfaces) {
          registration.AsSelf();
        }
        if (attribute.Mode != RegistrationMode.AsSelf) {
          registration.AsAllInterfaces();
        }
      }
    }

    private DependencyRegistration register(Type type) {
      var registration = new DependencyRegistration(type);
      m_registrations.Add(registration);
      return registration;
    }

    public DependencyResolver BuildResolver() => new DependencyResolver(m_registrations);
  }

  public sealed class DependencyResolver {
    private readonly List<DependencyRegistration> m_registrations;

    internal DependencyResolver(List<DependencyRegistration> registrations) {
      m_registrations = registrations;
    }

    public T Resolve<T>() => (T)Resolve(typeof(T));

    public object Resolve(Type type) {
      if (type == typeof(DependencyResolver)) {
        return this;
      }
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(AllImplementationsOf<>)) {
        Type element = type.GetGenericArguments()[0];
        var found = m_registrations.Where(r => r.ServiceTypes.Contains(element)).Select(instanceOf).ToArray();
        var typed = Array.CreateInstance(element, found.Length);
        Array.Copy(found, typed, found.Length);
        return Activator.CreateInstance(type, typed);
      }
      DependencyRegistration registration = m_registrations.LastOrDefault(r => r.ServiceTypes.Contains(type));
      if (registration == null) {
        throw new InvalidOperationException($"No dependency is registered for '{type.Name}'.");
      }
      return instanceOf(registration);
    }

    public bool TryResolve(Type type, out object value) {
      bool found = m_registrations.Any(r => r.ServiceTypes.Contains(type));
      value = found ? Resolve(type) : null;
      return found;
    }

    /// <summary>Creates a new instance; its constructor takes the given arguments by type and the rest from here.</summary>
    public object Instantiate(Type type, params object[] arguments) {
      ConstructorInfo ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
      var remaining = new List<object>(arguments);
      object[] values = ctor.GetParameters().Select(p => {
        object given = remaining.FirstOrDefault(a => p.ParameterType.IsInstanceOfType(a));
        if (given != null) {
          remaining.Remove(given);
          return given;
        }
        return Resolve(p.ParameterType);
      }).ToArray();
      return ctor.Invoke(values);
    }

    private object instanceOf(DependencyRegistration registration) {
      if (registration.Instance == null) {
        registration.Instance = Instantiate(registration.ImplementationType);
        foreach (var other in m_registrations.Where(r => r.ImplementationType == registration.ImplementationType && r.Instance == null)) {
          other.Instance = registration.Instance;
        }
      }
      return registration.Instance;
    }
  }
}
