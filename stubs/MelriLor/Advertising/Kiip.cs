// Stand-in for the maker's wrapper of the Kiip rewards SDK (MelriLor.Advertising.Kiip): saved moments are kept and
// answered with a poptart; content (a redeemed reward) comes only from the stand-in-only GiveContent.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Advertising.Kiip
{
	public class Kiip
	{
		// A reward the user redeemed: an amount of a named virtual item.
		public class Content
		{
			public string Name { get; private set; }
			public int Quantity { get; private set; }

			public Content(string name, int quantity)
			{
				Name = name;
				Quantity = quantity;
			}
		}

		static Kiip s_instance;

		public static Kiip Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new Kiip();
				}
				return s_instance;
			}
		}

		public static event Action<Poptart> MomentSaveSuccess;
		public static event Action<string> MomentSaveFailed;
		public static event Action<Content> ContentReceived;

		// Stand-in only: the moments saved (id and value), oldest first.
		public readonly List<KeyValuePair<string, double>> Moments = new List<KeyValuePair<string, double>>();

		public void SaveMoment(string id, double value)
		{
			if (string.IsNullOrEmpty(id))
			{
				if (MomentSaveFailed != null)
				{
					MomentSaveFailed("A moment needs an id");
				}
				return;
			}
			Moments.Add(new KeyValuePair<string, double>(id, value));
			if (MomentSaveSuccess != null)
			{
				MomentSaveSuccess(new Poptart(id, value));
			}
		}

		// Stand-in only: the user redeems a reward of the given item and amount.
		public static void GiveContent(string name, int quantity)
		{
			if (ContentReceived != null)
			{
				ContentReceived(new Content(name, quantity));
			}
		}
	}

	// The reward notice for a saved moment.
	public class Poptart
	{
		public string MomentId { get; private set; }
		public double Value { get; private set; }
		public bool Shown { get; private set; }

		public Poptart(string momentId, double value)
		{
			MomentId = momentId;
			Value = value;
		}

		public void Show()
		{
			Shown = true;
			Debug.Log("Kiip: reward shown for moment " + MomentId);
		}
	}
}
