/*
 * Non-generic shortcuts that call the generic RunSafe and RunUnsafe with Exception as the type
 * argument, passing message and onFailure through unchanged.
 */
using System;

namespace DirectShapeControl.Extensions
{
  public static partial class ExceptionsExtensions
  {
    public static void RunSafe(this Action action, string message = null, Action onFailure = null) =>
      RunSafe<Exception>(action, message, onFailure);

    public static void RunUnsafe(this Action action, string message = null, Action onFailure = null) =>
      RunUnsafe<Exception>(action, message, onFailure);
  }
}
