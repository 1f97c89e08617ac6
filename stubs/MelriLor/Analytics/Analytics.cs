// Stand-in for the maker's analytics service (MelriLor.Analytics): a sent event is kept in Analytics.Sent and logged.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace MelriLor.Analytics
{
	public static class Analytics
	{
		// Stand-in only: the events sent, oldest first.
		public static readonly List<AnalyticEvent> Sent = new List<AnalyticEvent>();

		public static AnalyticEvent Event(string name)
		{
			return new AnalyticEvent(name);
		}

		// The user's properties, sent as an event of their own.
		public static AnalyticEvent UserInfoEvent()
		{
			return new AnalyticEvent("User Info");
		}
	}

	public class AnalyticEvent
	{
		public string Name { get; private set; }

		// The fields added, in the order added.
		public Dictionary<string, object> Fields { get; private set; }

		public AnalyticEvent(string name)
		{
			Name = name;
			Fields = new Dictionary<string, object>();
		}

		public void AddString(string key, string value) { Fields[key] = value; }
		public void AddInt(string key, int value) { Fields[key] = value; }
		public void AddFloat(string key, float value) { Fields[key] = value; }
		public void Add(string key, bool value) { Fields[key] = value; }

		public void Send()
		{
			Analytics.Sent.Add(this);
			Debug.Log("Analytics: " + Name + " {" + string.Join(", ", Fields.Select(f => f.Key + "=" + Convert.ToString(f.Value, CultureInfo.InvariantCulture))) + "}");
		}
	}
}
