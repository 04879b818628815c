// Stand-in of the host game, so that the mod can run here: input commands and the scheduler that
// hands each command to its processor.
using System;
using System.Collections.Generic;
using Mafi.Serialization;

namespace Mafi.Core.Input {

  public abstract class InputCommand {
    public bool IsProcessed { get; private set; }
    public bool HasError { get; private set; }

    public void SetResultSuccess() {
      IsProcessed = true;
      HasError = false;
    }

    public void SetResultError(string message) {
      IsProcessed = true;
      HasError = true;
    }

    protected virtual void SerializeData(BlobWriter writer) { }
    protected virtual void DeserializeData(BlobReader reader) { }
  }

  public interface ICommandProcessor<TCmd> : IAction<TCmd> where TCmd : InputCommand { }

  public interface IInputScheduler {
    void ScheduleInputCmd<TCmd>(TCmd cmd) where TCmd : InputCommand;
  }

  /// <summary>Hands each command to the processor registered for its type; a command without one ends in an error.</summary>
  [GlobalDependency(RegistrationMode.AsEverything)]
  public sealed class InputScheduler : IInputScheduler {
    private readonly DependencyResolver m_resolver;
    private readonly List<InputCommand> m_scheduled = new List<InputCommand>();

    public InputScheduler(DependencyResolver resolver) { m_resolver = resolver; }

    public IReadOnlyList<InputCommand> ScheduledCommands => m_scheduled;

    public void ScheduleInputCmd<TCmd>(TCmd cmd) where TCmd : InputCommand {
      m_scheduled.Add(cmd);
      Type processorType = typeof(ICommandProcessor<>).MakeGenericType(cmd.GetType());
      if (m_resolver.TryResolve(processorType, out object processor)) {
        typeof(IAction<>).MakeGenericType(cmd.GetType()).GetMethod("Invoke").Invoke(processor, new object[] { cmd });
      } else {
        cmd.SetResultError($"No processor for {cmd.GetType().Name}.");
      }
    }
  }
}
