/*
 * Prefixes every message with the plugin's display name in brackets and sends it to the Unity
 * console as an error or warning. Overloads that take a format string pass it through
 * StringUtils.TryFormat first. dev messages are compiled in only when LUNAR_DEVELOPMENT is
 * defined, so other builds drop those calls and their arguments entirely.
 */
using System;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace LunarConsolePluginInternal
{
	internal static class Log
	{
		static readonly string TAG = "[" + Constants.PluginDisplayName + "]";

		[Conditional("LUNAR_DEVELOPMENT")]
		public static void dev(string format, params object[] args)
		{
			Debug.Log(TAG + " " + StringUtils.TryFormat(format, args));
		}

		public static void e(Exception exception)
		{
			// A null exception still produces an error entry, so the call is never silently lost.
			if (exception != null)
			{
				Debug.LogError(TAG + " " + exception.Message + "\n" + exception.StackTrace);
			}
			else
			{
				Debug.LogError(TAG + " Exception");
			}
		}

		public static void e(Exception exception, string format, params object[] args)
		{
			e(exception, StringUtils.TryFormat(format, args));
		}

		public static void e(Exception exception, string message)
		{
			if (exception != null)
			{
				Debug.LogError(TAG + " " + message + "\n" + exception.Message + "\n" + exception.StackTrace);

				var e = exception;
				// Walks the InnerException chain so each nested cause becomes its own error entry,
				// logged without the tag.
				while ((e = e.InnerException) != null)
				{
					Debug.LogError(e.Message + "\n" + e.StackTrace);
				}
			}
			else
			{
				Debug.LogError(TAG + " " + message);
			}
		}

		public static void e(string format, params object[] args)
		{
			e(StringUtils.TryFormat(format, args));
		}

		public static void e(string message)
		{
			Debug.LogError(TAG + " " + message);
		}

		public static void w(string format, params object[] args)
		{
			w(StringUtils.TryFormat(format, args));
		}

		public static void w(string message)
		{
			Debug.LogWarning(TAG + " " + message);
		}
	}
}
