// Stand-in for the maker's advertising service (MelriLor.Advertising): a cached ad is ready at once (raising
// InterstitialReady / VideoReady, or handing over a native ad); shown, it plays out on the next frame and raises Finished
// (a video then awards the user).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Advertising
{
	public static class Advertising
	{
		static Interstitial s_interstitial;
		static Video s_video;

		public static event Action InterstitialReady;
		public static event Action VideoReady;

		// A fresh scene (a new session) holds no ads and no listeners.
		static Advertising()
		{
			PlayerLoop.SceneReset += () =>
			{
				s_interstitial = null;
				s_video = null;
				InterstitialReady = null;
				VideoReady = null;
			};
		}

		// Fetches an interstitial unless one is already held that has not been played.
		public static void CacheInterstitial()
		{
			if (s_interstitial == null || s_interstitial.State != Interstitial.AdState.Ready && s_interstitial.State != Interstitial.AdState.Showing)
			{
				s_interstitial = new Interstitial();
				if (InterstitialReady != null)
				{
					InterstitialReady();
				}
			}
		}

		public static Interstitial GetInterstitial()
		{
			return s_interstitial;
		}

		// Fetches a video for the placement unless one is already held that has not been played.
		public static void CacheVideo(string placement)
		{
			if (s_video == null || s_video.State != Video.AdState.Ready && s_video.State != Video.AdState.Showing)
			{
				s_video = new Video(placement);
				if (VideoReady != null)
				{
					VideoReady();
				}
			}
		}

		public static Video GetVideo()
		{
			return s_video;
		}

		// Fetches a native ad for the placement, handed over when ready.
		public static void CacheNativeAd(string placement, Action<NativeAd> ready)
		{
			ready(new NativeAd(placement));
		}

		internal static void Forget(object ad)
		{
			if (ReferenceEquals(s_interstitial, ad))
			{
				s_interstitial = null;
			}
			if (ReferenceEquals(s_video, ad))
			{
				s_video = null;
			}
		}
	}

	public abstract class Advert<T> where T : Advert<T>
	{
		public enum AdState
		{
			Ready,
			Showing,
			Finished,
			Destroyed
		}

		public AdState State { get; private set; }

		public event Action<T> Finished;

		public bool Show()
		{
			if (State != AdState.Ready)
			{
				return false;
			}
			State = AdState.Showing;
			AdPlayer.NextFrame(End);
			return true;
		}

		public void Destroy()
		{
			State = AdState.Destroyed;
			Advertising.Forget(this);
		}

		protected virtual void Played()
		{
		}

		void End()
		{
			// An ad destroyed while showing raises nothing.
			if (State != AdState.Showing)
			{
				return;
			}
			State = AdState.Finished;
			Played();
			if (Finished != null)
			{
				Finished((T)this);
			}
		}
	}

	public class Interstitial : Advert<Interstitial>
	{
	}

	public class Video : Advert<Video>
	{
		public string Placement { get; private set; }

		// Whether the user watched it to the end and earns the reward.
		public bool AwardUser { get; private set; }

		// Why the video gave no reward; null when it did.
		public string Error { get; private set; }

		public Video(string placement)
		{
			Placement = placement;
		}

		protected override void Played()
		{
			AwardUser = true;
		}
	}

	// An ad the game lays out itself: its text (stand-in: a blank creative naming its placement).
	public class NativeAd
	{
		public string Placement { get; private set; }

		public string Text
		{
			get { return "Ad: " + Placement; }
		}

		public NativeAd(string placement)
		{
			Placement = placement;
		}
	}

	// Plays the ads being shown: each ends on the frame after Show.
	class AdPlayer : MonoBehaviour
	{
		static AdPlayer s_player;
		readonly List<KeyValuePair<int, Action>> m_pending = new List<KeyValuePair<int, Action>>();

		public static void NextFrame(Action end)
		{
			if (s_player == null)
			{
				s_player = new GameObject("Advertising").AddComponent<AdPlayer>();
			}
			s_player.m_pending.Add(new KeyValuePair<int, Action>(Time.frameCount, end));
		}

		void Update()
		{
			List<KeyValuePair<int, Action>> due = m_pending.FindAll(p => p.Key < Time.frameCount);
			m_pending.RemoveAll(p => p.Key < Time.frameCount);
			foreach (KeyValuePair<int, Action> p in due)
			{
				p.Value();
			}
		}
	}
}
