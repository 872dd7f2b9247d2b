using System;
using BradeLia.Logging;

namespace DirectShapeControl.Extensions
{
  public static partial class ExceptionsExtensions
  {
    /// <summary>
    /// Runs the action; an exception of type TException is logged with the message, onFailure runs,
    /// and the caller goes on.
    /// </summary>
    public static void RunSafe<TException>(this Action action, string message = null, Action onFailure = null)
      where TException : Exception
    {
      try
      {
        action();
      }
      catch (TException exception)
      {
        Log.Instance.Error(exception, message);
        onFailure?.Invoke();
      }
    }

    /// <summary>
    /// Like RunSafe: the exception is logged, onFailure runs, and the caller's code after the call
    /// still runs.
    /// </summary>
    public static void RunUnsafe<TException>(this Action action, string message = null, Action onFailure = null)
      where TException : Exception
    {
      try
      {
        action();
      }
      catch (TException exception)
      {
        Log.Instance.Error(exception, message);
        onFailure?.Invoke();
      }
    }
  }
}
