/*
 * Nullable-bool checks where null counts as neither true nor false, plus a wrapper that runs an
 * action and logs any exception instead of rethrowing it.
 */
using System;
using BradeLia.Logging;

namespace DirectShapeManagement.Utils
{
	public static class DirectShapeManagementUtils
	{
		public static bool IsFalse(this bool? boolValue)
		{
			return boolValue != null && boolValue == false;
		}

		public static bool IsTrue(this bool? boolValue)
		{
			return boolValue != null && boolValue == true;
		}

		public static void LogAndHandle(Action action)
		{
			try
			{
				action.Invoke();
			}
			catch (Exception e)
			{
				Log.Instance.Error(e);
			}
		}
	}
}
