using System;
using UnityEngine;
using UnityEngine.Events;
using MelriLor.Core;

/// <summary>
/// The game's event hub. Most events are public delegate fields, since the markers, tiles and ship
/// raise them from outside; the ones raised without a null check start with an empty handler.
/// </summary>
public class GameEventManager : Singleton<GameEventManager>
{
	public Action<GameObject, int> ApproachingBestDistanceMarker;
	public Action PassedBestDistanceMarker;
	public Action<GameObject, int> ApproachingLastDeathMarker;
	public Action PassedLastDeathMarker;
	public Action<GameObject, int, string> ApproachingOtherPlayerMarker;
	public Action PassedOtherPlayerMarker;
	public Action<GameObject> ApproachingSectionEndMarker;
	public Action PassedSectionEndMarker;

	public Action<Game.GameState> StateChanged;
	public Action<Vector3> LevelOriginMoved = delegate { };
	public Action<float> EnteredSection;
	public Action<int> SectionReached = delegate { };
	public Action SectionEndZoneEntered;
	public UnityEvent EndSection = new UnityEvent();
	public Action RunRetry;
	public Action MarkersRemoved;

	public Action<TileSet> ActivatePending;
	public Action<Tile, int, int> TileShift;
	public Action<GameObject> LevelTileLoaded = delegate { };
	public Action LevelLoaderFadingComplete;
	public Action EnteredResultsScreen;

	public Action<float, float> CameraShake;
	public Action<float, float> CameraShakeNoisy;
	public Action<float, Vector3> CameraShakePositional = delegate { };
	public Action<float> CameraFOVChange;
	public Action CannonballModeStarted;
	public Action CannonballModeEnded;
	public Action<float, float> CameraFlash = delegate { };
}
