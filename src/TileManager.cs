using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// This class is in charge of loading tiles into memory.
/// </summary>
public class TileManager
{
	#region TileManager Enums.

	public enum TileType { Invalid = -1, Empty, Start, Level, End }
	public enum TileState { Active, Pending }

	#endregion

	/// <summary>
	/// Tile definitions waiting to load; Update dequeues at most one per frame, and only when no
	/// tile load is running.
	/// </summary>
	private Queue<TileDef> m_loadQueue = new Queue<TileDef>();
	private float loadTime = 0f;

	private LevelGenerator m_levelGenerator;
	private TileSet m_activeSet;
	private TileSet m_pendingSet;

	private GameObject m_tileParent = null;
	private GameObject m_levelRoot = null;

    private Dictionary<string, GameObject> m_tileCache = new Dictionary<string, GameObject>();

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="levelGenerator"></param>
    public TileManager(LevelGenerator levelGenerator, GameObject tileParent)
	{
		m_levelGenerator = levelGenerator;
		m_tileParent = tileParent;

		m_activeSet = new TileSet(TileState.Active, m_tileParent);
		m_pendingSet = new TileSet(
            TileState.Pending, m_tileParent);

		m_levelRoot = GameObject.FindGameObjectWithTag("LevelRoot");
	}

	#region Accessors.

	private bool QueueEmptied { get; set; }
    public bool IsLoading { get; set; }

	public int LoadQueueSize { get { return m_loadQueue.Count; } }
	/// <summary>
	/// True once at least two objects sit under the active set's empty group.
	/// </summary>
	public bool LoadedEmptyTiles { get { return m_activeSet.GetGroupGameObject(TileType.Empty).transform.childCount >= 2; } }

	public TileSet ActiveSet { get { return m_activeSet; } }

	#endregion

	/// <summary>
	/// Update function for the manager.
	/// </summary>
	public void Update()
	{
		// The last item is dequeued before its coroutine finishes, so finishing work waits until
		// IsLoading drops back to false.
		if (QueueEmptied	// QueueEmptied means that all the tiles are loaded, but we must wait till we have finished loading to finish up
			&& IsLoading == false)
		{
			QueueEmptied = false;
			
			Debug.Log("Loading took: " + loadTime);
			loadTime = 0;

            m_levelGenerator.ActiveSetMetaData.UnloadGroundResources();
            m_levelGenerator.GenerateDoodads();

			// Premium pickups are placed only after every tile is loaded, because they replace
			// coin locations inside the loaded tiles.
			GeneratePremiumPickups();

			LevelLoadController.Instance.FinishLoad();

			for(int i=0; i<m_activeSet.Width; ++i)
			{
				for(int j=0;j<m_activeSet.Length;++j)
				{				
					Tile t = m_activeSet.GetTile(i,j);

					// Rows past the loaded section, and empty slots, get no bounds component.
					if(!t.m_loaded)
					{
						continue;
					}
					
					TileBounds bounds = t.m_root.AddComponent<TileBounds>();
					bounds.SetupTile();
				}
			}

			if (GameEventManager.Instance.ActivatePending != null)
			{
				GameEventManager.Instance.ActivatePending(m_activeSet);
			}
		}

		// Load time accumulates only while items are queued and loading is allowed, so paused
		// frames are not counted.
		if (m_loadQueue.Count > 0 && LevelLoadController.Instance.LoadingAllowed)
        {
            loadTime += Time.unscaledDeltaTime;

            if (IsLoading == false)
			{
				int count = m_loadQueue.Count;

				TileDef item = m_loadQueue.Dequeue();
				LoadTile(item);

				// QueueEmptied is raised only on the dequeue that empties the queue, so the
				// finishing block in Update runs once per batch.
				if (count > 0 && m_loadQueue.Count == 0)
				{
					QueueEmptied = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Tells the tile manager to load the tiles in the specified definition.
	/// </summary>
	/// <param name="definition">The definition to use to load the level.</param>
	public void LoadLevelDef(LevelDefinition definition)
	{
        // Loading is row by row (z outer, x inner), so tiles are queued nearest row first.
        loadTime = 0;

        TileSet tileSet;
		if (definition.TileState == TileState.Active)
        {
			tileSet = m_activeSet;
		}
        else
        {
            tileSet = m_pendingSet;
        }

        int width = definition.TileWidth;
		int length = definition.TileLength;

        for (int z = 0; z < length; z++)
        {
            for (int x = 0; x < width; x++)
			{
                LevelDefinition.LevelTile levelTile = definition.GetTile(x, z);
                // Invalid tiles are skipped outright; empty tiles are still flagged as loading but
                // queue no scene.
                if (!levelTile.Valid)
					continue;

                Tile tile = tileSet.GetTile(x, z);
				tile.FlagLoading();

                if (levelTile.Empty)
					continue;

                GameObject parentGroupObj = tileSet.GetGroupGameObject(levelTile.Category);
				TileDef tileDef = new TileDef(levelTile.Scene, tile, parentGroupObj);

				if (levelTile.GroundPrefab != null)
					tileDef.AddPrefab(levelTile.GroundPrefab);

				// Check if this is a wide prefab
				if (levelTile.Scene.Length > 0)
				{
					// Add the ground prefabs of the tiles covered by the wide prefab
					for (int i = 1; i < levelTile.Scene.Length; i++)
					{
                        // A wide scene spans Scene.Length rows starting at z, and the ground
                        // prefabs of the rows it covers are loaded with it, one per row.
                        LevelDefinition.LevelTile overrideLevelTile = definition.GetTile(x, z + i);
                        if (!overrideLevelTile.Valid)
							continue;

                        if (overrideLevelTile.GroundPrefab != null)
							tileDef.AddPrefab(overrideLevelTile.GroundPrefab);
                    }
				}
				m_loadQueue.Enqueue(tileDef);
			}
		}

	}

	/// <summary>
	/// Tells the manager to load a tile.
	/// </summary>
	/// <param name="item">The tile definition to use for loading.</param>
	/// <param name="async">(Optional) Whether to load async.</param>
	private void LoadTile(TileDef item, bool async = false)
	{
        // The async flag is not used; every load runs as a coroutine on the level generator.
        m_levelGenerator.StartChildCoroutine(AdditivelyLoadScene(item));

    }

    /// <summary>
    /// Additively loads the scene of a tile, or instantiates it from the cache.
    /// </summary>
    /// <param name="item">Item.</param>
    private System.Collections.IEnumerator AdditivelyLoadScene(TileDef item)
    {
        // Only one scene load may run at a time, since the loaded root is found by name in the
        // scene.
        if (IsLoading)
        {
            Debug.LogError("Already loading zone");
            yield break;
        }

		Tile tile = item.m_targetTile;
		int x = tile.m_X;
		int z = tile.m_Y;

		string levelName = item.m_scene.ScenePath;
		IsLoading = true;
		GameObject loadedGameObject = null;

        // The first load of a scene path stores its root in the cache; later tiles with the same
        // path instantiate a copy of it instead of loading again.
        if (m_tileCache.ContainsKey(levelName))
        {
            loadedGameObject = UnityEngine.Object.Instantiate(m_tileCache[levelName]);
        }
        else
        {
            UnityEngine.Application.LoadLevelAdditive(levelName);
            // LoadLevelAdditive completes on a later frame, so two frames are waited before the
            // root object can be found by name.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            loadedGameObject = GameObject.Find("/" + levelName);

            // Add throws if the path is already cached, which the ContainsKey check above
            // prevents.
            m_tileCache.Add(levelName, loadedGameObject);
        }

        if (loadedGameObject != null)
        {
            // Find all objects with the 'temporary' tag and remove them.
            for (int i = 0; i < loadedGameObject.transform.childCount; i++)
            {
                GameObject child = loadedGameObject.transform.GetChild(i).gameObject;

                if (child.CompareTag("Temporary"))
                {
                    child.transform.SetParent(null);
                    UnityEngine.Object.Destroy(child);
                    i--;
                }
            }

            tile.AttachGameObject(loadedGameObject, levelName);
            tile.AttachMetaData(item.m_scene);

            loadedGameObject.transform.SetParent(item.m_parent.transform, false);

			if (item.m_groundPrefabs.Count > 0)
			{
				Vector3 offset = Vector3.zero;

				foreach (ResourcesObject prefab in item.m_groundPrefabs)
				{
                    GameObject groundPlane = GameResourcesObject.Instantiate(prefab);

                    groundPlane.transform.SetParent(loadedGameObject.transform, false);
					groundPlane.transform.Translate(offset);
                    // Tagged so the cleanup loop above strips these planes when this object is
                    // later reused from the cache.
                    groundPlane.tag = "Temporary";

					// Each ground prefab goes one tile further along z; with tiles 2000 units
					// long, the third prefab sits at z = 4000.
					offset.z += LevelGenerator.TILE_SIZE;
				}
			}

			UpdatePowerupsForTile(tile);

			GameEventManager.Instance.LevelTileLoaded(loadedGameObject);

			TileSet tileSet = tile.m_tileSet;
			// Every tile has a copy two columns over (x + 2) so that the four columns wrap without
			// a gap; the copy sits 4000 units (two 2000-unit columns) to the right.
			int clone_x = tile.m_X + 2;
			int clone_z = tile.m_Y;
			Tile cloneTile = tileSet.GetTile(clone_x, clone_z);

			GameObject clonedTile = CloneTile(loadedGameObject);
			cloneTile.AttachGameObject(clonedTile, levelName + " (Clone)");
			cloneTile.AttachMetaData(item.m_scene);

			clonedTile.transform.SetParent(item.m_parent.transform, false);

			// Rows covered by a wide scene point to the owning tile, on both the original column
			// and the copied column.
			if (item.m_scene.Length > 1)
			{
				for (int i = 1; i < item.m_scene.Length; i++)
				{
					Tile overriddenTile = tileSet.GetTile(x, z + i);
					overriddenTile.OverrideTile(tile);

					overriddenTile = tileSet.GetTile(clone_x, clone_z + i);
					overriddenTile.OverrideTile(cloneTile);
				}

			}
		}

		IsLoading = false;
    }

	/// <summary>
	/// Clones a tile.
	/// </summary>
	/// <returns>The tile.</returns>
	/// <param name="tile">Tile.</param>
	private GameObject CloneTile(GameObject tile)
	{
		if (tile)
		{
			Vector3 position = tile.transform.localPosition;
			// Two columns of 2000 units, matching the x + 2 column of the copy tile.
			position += Vector3.right * 4000;
			GameObject newTile = (GameObject)UnityEngine.Object.Instantiate(tile, position, Quaternion.identity);
			return newTile;
		}

		return null;
	}

	/// <summary>
	/// Updates the powerups for a tile; randomises powerups in the assigned 'Powerups' GameObject
	/// </summary>
	/// <param name="tile">Tile.</param>
	private void UpdatePowerupsForTile(Tile tile)
	{
		int z = tile.m_Y;
		GameObject tileRoot = tile.m_root;

		for (int i = 0; i < tileRoot.transform.childCount; i++)
		{
			GameObject child = tileRoot.transform.GetChild(i).gameObject;

			if(child.name == "Powerups")
			{
				// reset
				child.SetActive(false);

				// Powerups appear only on every TilesPerPowerUp-th row, e.g. with 3, rows 0, 3, 6.
				if (z % m_levelGenerator.TilesPerPowerUp == 0 &&
					child.transform.childCount > 0)
				{
					// Activate Powerup parent
					child.SetActive(true);

					// Because we are re-using cached levels, we want to make sure we
					// de-activate all powerups unless we want a new powerup each time,
					// not just groups of objects.
					if (child.transform.childCount > m_levelGenerator.PowerUpGroupsActivated)
					{
						// Deactivate all of them
						for (int j = 0; j < child.transform.childCount; j++)
						{
							GameObject childObject = child.transform.GetChild(j).gameObject;
							childObject.SetActive(false);
						}

						// Activate n of them available
						for (int j = 0; j < m_levelGenerator.PowerUpGroupsActivated; j++)
						{
							bool newObjectFound = false;
							while (newObjectFound == false)
							{
								int index = m_levelGenerator.LevelRandom.Range(0, child.transform.childCount);
								GameObject childObject = child.transform.GetChild(index).gameObject;

								if (childObject.activeSelf == false)
								{
									childObject.SetActive(true);
									newObjectFound = true;
								}
								// else skip this iteration, continue until we get an object that isn't active
							}
						}
					}
					// else just leave this set the way it is
				}
			}
		}
	}

	public void SetupPendingSection()
	{
		Vector3 position = m_pendingSet.Root.transform.position;
		// The pending set starts right after the last loaded row of the active set; FreeRow 10
		// gives z = 20000.
		position.z = LevelGenerator.TILE_SIZE * m_activeSet.FreeRow;

		m_pendingSet.Root.transform.position = position;
	}

	/// <summary>
	/// Activates the pending tiles.
	/// </summary>
	public float ActivatePending()
	{
        // Cached roots belong to the outgoing set being destroyed, so the cache must not outlive
        // the swap.
        m_tileCache.Clear();

        // The two sets swap roles, so the old active set is reused as the next pending set.
        TileSet tmp = m_activeSet;
		tmp.Reset();

		m_activeSet = m_pendingSet;
		float oldZ = m_activeSet.SetActive();

		m_pendingSet = tmp;
		m_pendingSet.Root.name = "Pending";

		return oldZ;
	}
	
	/// <summary>
	/// Resets the tile manager and tile sets.
	/// </summary>
	public void Reset()
	{
        m_tileCache.Clear();

        m_activeSet.Reset();
		m_pendingSet.Reset();
	}
	
	/// <summary>
	/// Shifts a column of the active set of tiles.
	/// </summary>
	/// <param name="columnIndex">Column index.</param>
	/// <param name="direction">Direction.</param>
	public void ShiftColumn(int columnIndex, int direction)
	{
		// Only columns 0 to 3 exist; an out-of-range index is logged and not stopped, and GetTile
		// then returns null.
		if (columnIndex < 0 || columnIndex > 3)
		{
			Debug.Log("BAD NEWS");
		}

		for (int j = 0; j < m_activeSet.Length; j++)
		{
			Tile t = m_activeSet.GetTile(columnIndex, j);
			// A column moves four tile widths, the full ring, so it reappears on the other side of
			// the track.
			t.Shift(direction * 4);

			if (GameEventManager.Instance.TileShift != null)
			{
				GameEventManager.Instance.TileShift(t, columnIndex, direction);
			}
		}

		for (int j = 0; j < m_pendingSet.Length; j++)
		{
			Tile t = m_pendingSet.GetTile(columnIndex, j);
			t.Shift(direction * 4);

			if (GameEventManager.Instance.TileShift != null)
			{
				GameEventManager.Instance.TileShift(t, columnIndex, direction);
			}
		}
	}
	
	/// <summary>
	/// Shifts all tiles.
	/// </summary>
	/// <param name="direction">Direction.</param>
	public void ShiftAllTiles(int direction, bool excludePending)
	{
		m_activeSet.ShiftAllTiles(direction);

		if (excludePending == false)
		{
			m_pendingSet.ShiftAllTiles(direction);
		}
	}

	public Tile GetCurrentTile(out Vector3 localOffset)
	{
		Vector3 shipPos = Ship.Instance.gameObject.transform.position;

		const float WIDTH_OFFSET = 3000;
		const float LENGTH_OFFSET = 1000;

        // Find which tile we are in.
        float x = (shipPos.x + WIDTH_OFFSET) / LevelGenerator.TILE_SIZE; // get the width in terms of tile positions
        float z = (shipPos.z + LENGTH_OFFSET) / LevelGenerator.TILE_SIZE; // get the length in terms of tile positions
        // C# % keeps the sign, so negative positions give negative columns, brought back into 0..3
        // below.
        int ix = Mathf.FloorToInt(x) % 4;

        // Normalise x
        if(ix < 0)
        {
            ix += 4;
        }

        int iz = Mathf.FloorToInt(z);

		Tile result = null;

		// Rows beyond the active set's loaded rows are looked up in row 0 of the pending set.
		if (iz < m_activeSet.FreeRow)
		{
			result = m_activeSet.GetTile(ix, iz);
		}
		else
		{
			result = m_pendingSet.GetTile(ix, 0);
		}

		localOffset = Vector3.zero;
		if (result != null && result.GetRoot())
		{
			localOffset = shipPos - result.GetRoot().transform.position;
		}
		return result;
	}

    /// <summary>
    /// Fisher-Yates shuffle using the level's random source, so placement follows the level seed.
    /// </summary>
    private void ShuffleBag(ref List<Tile> bag)
    {
        for (int i = 0; i < bag.Count; i++)
		{
			Tile temp = bag[i];
			int randomIndex = m_levelGenerator.LevelRandom.Range(i, bag.Count);
			bag[i] = bag[randomIndex];
			bag[randomIndex] = temp;
		}
    }

	/// <summary>
	/// Generates premium pickups in the tiles.
	/// </summary>
	private void GeneratePremiumPickups()
	{
		// Retrieve number of pickups we want to generate from the manager.
		int numPickupsGenerate = PremiumManager.Instance.NumberOfShardsPerZone;

		// No shard on the first set
		if (m_levelGenerator.SetTracker.CurrentIndex == 1)
		{
			return;
		}

		// We want to keep track of which tiles we've generated new pickups on already.
		List<Tile> tilesRightVisited = new List<Tile>(32);

		// We only generate new pickups in the two left most columns.
		// Ignore the first 2 tiles - pickups never in here.
		// Ignore the last tile for now.
        List<Tile> bag = new List<Tile>(32);
		// Only columns 0 and 1 are drawn from; the pickup is mirrored onto x + 2, covering the
		// copied columns.
		for (int j = 2; j < m_activeSet.FreeRow - 1; j++)
		{
			Tile t = m_activeSet.GetTile(0, j);
			bag.Add(t);

			t = m_activeSet.GetTile(1, j);
			bag.Add(t);
		}

		ShuffleBag(ref bag);

		bool left = true;
		List<Tile> currentBag = bag;

		// Generate the number of new pickup locations we require.
		for (int i = 0; i < numPickupsGenerate; i++)
		{
			// Index is unique across sets: set 3 with 2 pickups per zone gives indices 2 and 3.
			int newPickupIndex = i + numPickupsGenerate * (m_levelGenerator.SetTracker.CurrentIndex-2);
			if (currentBag.Count == 0)
			{
				// When one bag runs dry the other is used, so tiles are reused only after all have
				// been used once.
				currentBag = left ? tilesRightVisited : bag;
				left = !left;

				ShuffleBag(ref currentBag);
			}

			// Pop one of the tiles on the stack
			Tile tile = currentBag[0];
			currentBag.RemoveAt(0);

			if (left)
			{
				tilesRightVisited.Add(tile);
			}
			else
			{
				bag.Add(tile);
			}

			// Choose a random locations in the middle of the tile
			CoinPickUp[] locations = tile.GetRoot().GetComponentsInChildren<CoinPickUp>(true);
			if (locations.Length == 0)
			{
				continue;
			}

            // The random index is drawn before the enable and index checks so the random sequence
            // stays the same either way.
            int randomID = m_levelGenerator.LevelRandom.Range(0, locations.Length);

			if (PremiumManager.Instance.ShardCollectionEnabled == false)
			{
				continue;
			}

            // BAIL EARLY
            if (!PremiumManager.Instance.IndexValid(newPickupIndex))
			{
				continue;
			}

			GameObject loc = locations[randomID].gameObject;

			GameObject pickupPrefab = PremiumManager.Instance.PremiumPickupPrefab;
            GameObject newPickup = Object.Instantiate(pickupPrefab, loc.transform.position, loc.transform.rotation) as GameObject;
            PremiumPickUp premiumPickUp = newPickup.GetComponent<PremiumPickUp>();

            premiumPickUp.PickupIndex = newPickupIndex;
            
            newPickup.transform.SetParent(loc.transform.parent);

			// The coin is deregistered before being destroyed so the coin manager does not keep
			// its transform.
			CoinManager.Instance.DeregisterCoin(loc.transform);
			loc.transform.SetParent(null);
			Object.Destroy(loc);

            // Set the same number on the opposite track
            Tile oppositeTile = m_activeSet.GetTile(tile.m_X + 2, tile.m_Y);
			locations = oppositeTile.GetRoot().GetComponentsInChildren<CoinPickUp>(true);
			if (locations.Length == 0)
			{
				continue;
			}
			
			// Assumes the mirrored tile has at least as many coin locations, since the same index
			// is reused.
			loc = locations[randomID].gameObject;
			
			newPickup = Object.Instantiate(pickupPrefab, loc.transform.position, loc.transform.rotation) as GameObject;
			premiumPickUp = newPickup.GetComponent<PremiumPickUp>();
			
			premiumPickUp.PickupIndex = newPickupIndex;

			newPickup.transform.SetParent(loc.transform.parent);
			
			CoinManager.Instance.DeregisterCoin(loc.transform);
			loc.transform.SetParent(null);
			Object.Destroy(loc);
		}
	}
}

/// <summary>
/// A class to hold all the tiles.
/// </summary>
[System.Serializable]
public class TileSet
{
	private const int DEFAULT_SIZE = 32;
	private const int DEFAULT_WIDTH = 4;

	private TileManager.TileState m_state;

	private GameObject m_tileParent;
    private GameObject m_tileRoot;
    private GameObject m_emptyRoot;
    private GameObject m_startRoot;
    private GameObject m_levelRoot;
    private GameObject m_endRoot;

    private List<Tile> m_tiles = new List<Tile>();
	private int m_size = DEFAULT_SIZE;

    /// <summary>
    /// Initialises a new TileSet instance.
    /// </summary>
    /// <param name="state">What the set should be used as (active/pending).</param>
    /// <param name="size">How large the set should be. In length.</param>
    public TileSet(TileManager.TileState state, GameObject tileParent, int size = DEFAULT_SIZE)
	{
        // Tiles are stored row-major: index = x + 4 * y, so tile (1, 2) is entry 9.
        m_state = state;
        m_tileParent = tileParent;

		m_size = size;
		
		for (int y = 0; y < size; y++)
		{
			for (int x = 0; x < DEFAULT_WIDTH; x++)
			{
				Tile tile = new Tile ();
				tile.m_X = x;
				tile.m_Y = y;
				tile.m_tileSet = this;
				
				m_tiles.Add(tile);
			}
		}
		
		SetupTiles();
	}

	#region Accessors.

	public int Length { get { return m_size; } }
	public int Width { get { return DEFAULT_WIDTH; } }

	public GameObject Root { get { return m_tileRoot; } }

    /// <summary>
    /// Returns the length position of the earliest unloadable tile.
    /// </summary>
	public int FreeRow
	{
		get
		{
			for (int i = 0; i < m_tiles.Count; i++)
			{
				// Scans in storage order, so this is the first row whose column 0 tile cannot be
				// loaded; -1 if none.
				if (!m_tiles[i].m_isLoadable && m_tiles[i].m_X == 0)
				{
					return m_tiles[i].m_Y;
				}
			}
			
			return -1;
		}
	}

	#endregion
	
	/// <summary>
	/// Setups the tiles and the gameobjects they live in.
	/// </summary>
	private void SetupTiles()
	{
        m_tileRoot = new GameObject(m_state.ToString());
        m_tileRoot.transform.SetParent(m_tileParent.transform);

        m_emptyRoot = this.CreateGameObjectWithParent("Empty Group", m_tileRoot);
        m_startRoot = this.CreateGameObjectWithParent("Start Group", m_tileRoot);
        m_levelRoot = this.CreateGameObjectWithParent("Level Group", m_tileRoot);
        m_endRoot = this.CreateGameObjectWithParent("End Group", m_tileRoot);
    }
	
	/// <summary>
	/// Deletes the GameObject heirachy.
	/// </summary>
	private void DestroyGameObjects()
	{
		if (m_tileRoot)
		{
			GameObject.Destroy(m_tileRoot);
		}
	}

	/// <summary>
	/// Gets the tile at a specific (x,y).
	/// </summary>
	/// <returns>The tile.</returns>
	/// <param name="x">The x (zone width) position of the tile.</param>
	/// <param name="y">The y (zone length) position of the tile.</param>
	public Tile GetTile(int x, int y)
	{
		// Handle out of bound cases.
		if (x < 0 || x >= DEFAULT_WIDTH) { return null; }
		// Bounds use DEFAULT_SIZE rather than the size passed to the constructor.
		if (y < 0 || y >= DEFAULT_SIZE) { return null; }
		
		return m_tiles[x + (DEFAULT_WIDTH * y)];
	}
	
	/// <summary>
	/// Gets one of the root GameObjects for a specific category.
	/// </summary>
	/// <returns>The group game object.</returns>
	/// <param name="type">The category of the group to get.</param>
	public GameObject GetGroupGameObject(TileManager.TileType type)
	{
		switch (type)
		{
		case TileManager.TileType.Empty:	return m_emptyRoot;
		case TileManager.TileType.Start:	return m_startRoot;
		case TileManager.TileType.Level:	return m_levelRoot;
		case TileManager.TileType.End:		return m_endRoot;
		}
		
		return m_tileRoot;
	}

	/// <summary>
	/// Makes the TileSet the 'active' set of tiles.
	/// </summary>
	/// <returns>The original Z position of this TileSet.</returns>
	public float SetActive()
	{
		m_tileRoot.name = "Active";
		Vector3 position = m_tileRoot.transform.position;

		// The previous z is returned so callers can move other objects back by the same distance.
		float retVal = position.z;
		position.z = 0.0f;

		m_tileRoot.transform.position = position;

		return retVal;
	}

	/// <summary>
	/// Resets the TileSet.
	/// </summary>
	public void Reset()
	{
        Utilities.CleanUpAnimation(m_tileRoot);

        foreach(Tile t in m_tiles)
        {
            t.Reset();
        }


		// Tiles are reset before their hierarchy is destroyed, then empty group objects are
		// rebuilt.
		DestroyGameObjects();
        SetupTiles();
    }

    /// <summary>
    /// Helper function to create and setup an empty GameObject with default transform and specified parent.
    /// </summary>
    /// <param name="name">Name of the gameobject.</param>
    /// <param name="parent">Parent of the gameobject.</param>
    private GameObject CreateGameObjectWithParent(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);

        return go;
    }

	/// <summary>
	/// Shifts all tiles.
	/// </summary>
	/// <param name="direction">Direction.</param>
	public void ShiftAllTiles(int direction)
	{		
		foreach (Tile tile in m_tiles)
		{
			tile.Shift(direction);

			if (GameEventManager.Instance.TileShift != null)
			{
				GameEventManager.Instance.TileShift(tile, tile.m_X, direction);
			}
		}
	}
	
}
