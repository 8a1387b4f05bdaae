/*
 * Game analytics events (category, action and a label or value), sent on as Unity custom events
 * named by the category.
 */
using System.Collections.Generic;

namespace NorvaDex
{
	public static class Analytics
	{
		public static void Event(string category, string action, string label)
		{
			Send(category, action, label);
		}

		public static void Event(string category, string action, int value)
		{
			Send(category, action, value);
		}

		static void Send(string category, string action, object value)
		{
			UnityEngine.Analytics.Analytics.CustomEvent(category, new Dictionary<string, object> { { action, value } });
		}
	}
}
