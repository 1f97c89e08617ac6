/*
 * Builds the level as two tile columns filled row by row and hands each definition to a
 * TileManager for loading. BuildLevel seeds the SetTracker and picks the first set. Generate then
 * fills the active definition with empty, start, level and end rows, plus a pending definition
 * ahead of it. When a section ends, LevelLoadController's fade-in calls SectionEndedScreenClear.
 * That call activates the pending tiles, moves the ship and origin back, and generates the next
 * section the same way. Set choice and random draws come from the shared SetTracker, and
 * m_repeatData limits back-to-back repeats of a scene.
 */
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Core;

public class LevelGenerator : MonoBehaviour 
{
    /// <summary>
    /// Also the modulus for column normalization in ResetForRetry and ActivatePendingTiles, where 4
    /// maps any column offset into -2..1.
    /// </summary>
    public const int LEVEL_WIDTH = 4;
    /// <summary>
    /// World units per row along z; a row index times this gives the section-end trigger position
    /// and the value sent to EnteredSection.
    /// </summary>
    public const float TILE_SIZE = 2000f;
	private const float LABEL_OFFSET = 20f;
	private const float x_offset = 10f;
	[Header( "Helpful Scene Pointers" )]
    [SerializeField]
	private GameObject			m_endSectionTrigger;
	[SerializeField]
	private GameObject			m_tileParent;
	[SerializeField]
	private TileWrapper			m_tileWrapper;
	[SerializeField]
	private GameObject			m_doodadParent;
	[Header( "Generation Parameters" )]
    [SerializeField]
	private LevelSchema			m_levelSchema;
	[SerializeField]
	private int					m_emptyTileNumber = 1;
	[SerializeField]
	private int 				m_seed;
	[Header( "Debug" )]
	[Tooltip("Uses the local seed value specified below. Takes priority over random seed.")]
	public bool UseLocalSeed;
	[Tooltip("Uses a random seed every run.")]
	public bool UseRandomSeed;
	[SerializeField]
	private int					m_tilesPerPowerUp = 2;
	[SerializeField]
	private int					m_powerupGroupsToActivate = 1;
	private SceneManager		m_sceneManager;
	public TileManager			m_tiles;
	private SetTracker			m_setTracker;
	private SceneMetaRepeatData	m_repeatData;
	private LevelDefinition		m_levelDef = new LevelDefinition( LEVEL_WIDTH * 6, 2, TileManager.TileState.Active );
	private LevelDefinition		m_pendingLevelDef = new LevelDefinition( LEVEL_WIDTH, 2, TileManager.TileState.Pending );
	private List<SetMetaData>	m_previousSets = new List<SetMetaData>();
	/// <summary>
	/// Subsets already used in the current section, passed to GetRandomWeightedValidSubset and
	/// cleared after each section is generated.
	/// </summary>
	private List<SubsetMetaData>m_previousSubsets = new List<SubsetMetaData>();
	/// <summary>
	/// Screen y for the next debug message; grows by LABEL_OFFSET per message so lines stack.
	/// </summary>
	private float				y_offset = 80.0f;
	public SetMetaData ActiveSetMetaData { 
		get 
		{
			return m_setTracker.ActiveSet;
		}
	}
	public SetMetaData NextSetMetaData { 
		get 
		{
			return m_setTracker.GetNextSetInfo();
		}
	}
	public bool HasLoadedFirstSection { 
		get
		{
            // False until Awake has created the tile manager; while a load is pending it reports
            // the loader's FinishedLoading instead.
            if( m_tiles == null ) return false;
            if( Singleton<LevelLoadController>.Instance.LoadingRequired == true ) return Singleton<LevelLoadController>.Instance.FinishedLoading;
            return true;
		}
	}
	public int CurrentSection { get { return m_setTracker.CurrentIndex; } }
	public GameRandom LevelRandom { get { return m_setTracker.Random; } }
	public int TilesPerPowerUp { get { return m_tilesPerPowerUp; } set { m_tilesPerPowerUp = value; } }
	public int PowerUpGroupsActivated { get { return m_powerupGroupsToActivate; } }
	public SetTracker SetTracker { get { return m_setTracker; } }
	public int SectionsToSkip { get; set; }
	
    /// <summary>
    /// Other methods use these objects, so they assume Awake has already run.
    /// </summary>
    void Awake()
	{
		m_sceneManager = SceneManager.Instance;
        m_tiles = new TileManager( this, m_tileParent );
		m_repeatData = new SceneMetaRepeatData();
		m_setTracker = new SetTracker( m_levelSchema );
    }
    
    void Start() {}
    
    void Update()
    {
        if( m_tiles != null ) m_tiles.Update();
    }
    
    public void SectionEnded() 
    {
        // A dead ship starts no load; otherwise PursuerDisable hears the end-zone event and the
        // fade-in later calls SectionEndedScreenClear.
        if( Ship.Instance.IsDead == true ) return;
		if( GameEventManager.Instance.SectionEndZoneEntered != null )
		{
			GameEventManager.Instance.SectionEndZoneEntered();
		}
        Singleton<LevelLoadController>.Instance.StartLoad( true );
    }
    
    public void SectionEndedScreenClear()
    {
		// Must run first: it increments CurrentIndex, so the SelectSet below picks the set for the
		// next section.
		ActivatePendingTiles();
		
		// Clear level def and tell it to store the new tiles it needs to load.
		m_levelDef.Reset();
		m_setTracker.SelectSet();
		// The fresh definition is filled from row m_emptyTileNumber, so with 1 the start tile
		// lands in row 1.
		m_levelDef.CurrentRow = m_emptyTileNumber;
		AddStartTiles( m_levelDef );
		AddLevelTiles( m_levelDef );
		AddEndTiles( m_levelDef );
		m_tiles.LoadLevelDef( m_levelDef );
		// Runs after the end row is added, so the trigger sits at CurrentRow, the row just past
		// the end tile.
		SetupPendingSection();
		m_tiles.LoadLevelDef( m_pendingLevelDef );
		m_previousSubsets.Clear();
		GameEventManager.Instance.EndSection.Invoke();
		if( GameEventManager.Instance.EnteredSection != null )
		{
			// World z of the section end: 1 start + 10 level + 1 end rows after row 1 gives
			// CurrentRow 13, so 26000.
			GameEventManager.Instance.EnteredSection( m_levelDef.CurrentRow * TILE_SIZE );
		}
    }
	
	public void LoadComplete() 
	{
		// Called by LevelLoadController when its fade-out finishes.
		GameEventManager.Instance.SectionReached( m_setTracker.CurrentIndex );
	}
	
    public void ShiftColumn( int columnIndex, int direction )
    {
        m_tiles.ShiftColumn( columnIndex, direction );
    }
    
    public void StartChildCoroutine( System.Collections.IEnumerator coroutineMethod )
    {
        StartCoroutine( coroutineMethod );
    }

	/// <summary>
	/// Returns generation to section 1; the seed is kept, and BuildLevel sets it again.
	/// </summary>
	public void Reset()
	{
		m_setTracker.Reset();
		m_previousSets.Clear();
		m_previousSubsets.Clear();
		m_levelDef.Reset();
		m_pendingLevelDef.Reset();
		m_tiles.Reset();
		m_tileWrapper.Reset();
		CoinManager.Instance.Reset();
	}
	
	public void ResetForRetry()
	{
		var columnOffset = m_tileWrapper.ColumnOffset;
		// Example: offset 3 gives (261 % 4) - 2 = -1 and a shift of -4, while offset -2 gives 0 -
		// 2 = -2 and a shift of 0. The +256 keeps the dividend non-negative for offsets of -258
		// and up, because C# % takes the dividend's sign.
		var currentColumn = ((columnOffset + 256 + 2) % LEVEL_WIDTH) - 2; // clamp columnOffset to +/-2
		var shiftValue = currentColumn - columnOffset; // this represents the difference between the current column value and the one we want to achieve
		
		// Wrap count by normalized column: 1 gives one left wrap, -1 one right wrap, -2 two right
		// wraps, and 0 none.
		if (currentColumn == 1)
		{
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.LEFT);
		}
		else if (currentColumn == -1)
		{
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.RIGHT);
		}
		else if (currentColumn == -2)
		{
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.RIGHT);
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.RIGHT);
		}
		
		// currentColumn matches columnOffset modulo 4, so the shift is a multiple of LEVEL_WIDTH;
		// tiles and wrapper move together and the offset ends at currentColumn.
		m_tiles.ShiftAllTiles(shiftValue, true);
		m_tileWrapper.AdjustColumnOffset(shiftValue);
	}
    
    public void BuildLevel() 
    {
		int seed = Singleton<MapSeedManager>.Instance.Seed;
		if( Game.Instance.GhostManager.DebugGhostReviewMode == true )
		seed = Game.Instance.GhostManager.DebugGhostReviewReplaySeed;
		// Seeding must come before SelectSet, because set choice draws from the tracker's random
		// controller.
		m_setTracker.SetSeed( seed );
        m_setTracker.SelectSet();
		// Each skipped index runs SelectSet, so skipped sets enter the tracker's history and count
		// toward repeat exclusion.
		SkipSets();
		Generate( );
    }

	public void GenerateDoodads()
	{
		DoodadGenerator.Generate( m_setTracker.ActiveSet, m_doodadParent, m_setTracker );
	}

	private void SkipSets()
	{
		for( int index = 0; index < SectionsToSkip; index++ )
		{
			m_setTracker.CurrentIndex++;
			m_setTracker.SelectSet();
		}
	}
	
    private void Generate()
    {
        m_repeatData.Reset();
        m_levelDef.CurrentRow = 0;
        // Only the first section gets leading empty rows; SectionEndedScreenClear starts past them
        // instead.
        AddEmptyTiles( m_levelDef );
        AddStartTiles( m_levelDef );
        AddLevelTiles( m_levelDef );
        AddEndTiles( m_levelDef );
        m_tiles.LoadLevelDef( m_levelDef );
        SetupPendingSection();
        AddEmptyTiles( m_pendingLevelDef );
        m_tiles.LoadLevelDef( m_pendingLevelDef );
		if( GameEventManager.Instance.EnteredSection != null )
		{
			GameEventManager.Instance.EnteredSection( m_levelDef.CurrentRow * TILE_SIZE );
		}
    }

    private void AddEmptyTiles( LevelDefinition levelDef )
    {
        SceneMetaData empty = m_levelSchema.m_emptyTile;
        for( int index = 0; index < m_emptyTileNumber; index++ )
        {
			// Empty, start and end rows put the same scene in both columns.
			levelDef.GetTile( 0, levelDef.CurrentRow ).AttachTile( empty, TileManager.TileType.Empty );
			levelDef.GetTile( 1, levelDef.CurrentRow ).AttachTile( empty, TileManager.TileType.Empty );
			levelDef.CurrentRow++;
        }
    }
    
    private void AddStartTiles( LevelDefinition levelDef )
    {
        SceneMetaData start = m_setTracker.ActiveSet.StartTile;
		levelDef.GetTile( 0, levelDef.CurrentRow ).AttachTile( start, TileManager.TileType.Start );
        levelDef.GetTile( 1, levelDef.CurrentRow ).AttachTile( start, TileManager.TileType.Start );
        levelDef.CurrentRow++;
    }

    private void AddEndTiles( LevelDefinition levelDef )
    {
        SceneMetaData end = m_setTracker.ActiveSet.EndTile;
        levelDef.GetTile( 0, levelDef.CurrentRow ).AttachTile( end, TileManager.TileType.End );
        levelDef.GetTile( 1, levelDef.CurrentRow ).AttachTile( end, TileManager.TileType.End );
        levelDef.CurrentRow++;
    }
    
    private void AddLevelTiles( LevelDefinition levelDef )
    {
        int currentLength = m_levelSchema.GetLengthForIndex( m_setTracker.CurrentIndex );
		// Example: length 10 with modifier 1.5 gives 15; the cast truncates, so 10 × 0.25 gives 2.
		currentLength = (int)( currentLength * m_setTracker.ActiveSet.SectionLengthModifier );
        // Each subset subtracts its own length. A subset always places at least MinLength rows, so
        // the total can overshoot and leave a negative remainder.
        while 
		( 
			currentLength > 0
		)
        {
            SubsetMetaData sub = m_setTracker.ActiveSet.GetRandomWeightedValidSubset( m_previousSubsets );
            // If even the unfiltered draw fails, the section has no level rows and the end row
            // follows the start row.
            if( sub == null )
            {
                Debug.LogError( "Did not find a valid subset to use. Using a random weighted one." );
                sub = m_setTracker.ActiveSet.GetRandomWeightedSubset();
                if( sub == null )
                {
                    Debug.LogError( "Did not find ANY valid subset to use. ABORTING. Critical error." );
                    return;
                }
            }
			// Reduces currentLength through the ref, or zeroes it when the definition runs out of
			// rows.
			GenerateSubSection( ref currentLength, sub, levelDef );
        }
    }
    
    /// <summary>
    /// Fills subSetLength rows in column 0, then in column 1, then assigns ground prefabs, and only
    /// then advances CurrentRow. Example: remaining 2 and MinLength 3 places 3 rows and leaves -1.
    /// </summary>
    private void GenerateSubSection( ref int remainingLength, SubsetMetaData subSet, LevelDefinition levelDef )
    {
        int subSetLength;
        if( remainingLength < subSet.MinLength )
        {
            subSetLength = subSet.MinLength;
        }
        else
        {
            subSetLength = m_setTracker.Random.Range( subSet.MinLength, subSet.MaxLength + 1 );
        }
        for( int index = 0; index < subSetLength; index++ )
        {
			var tile = levelDef.GetTile( 0, levelDef.CurrentRow + index );
			if( tile == null )
			{
				// A null tile means the definition has no rows left; zeroing the remainder ends
				// AddLevelTiles without advancing CurrentRow or recording the subset.
				Debug.LogError( "Could not find a free tile. Probably generating a level way too big." );
                remainingLength = 0;
				return;
			}
			int maxLength = levelDef.GetMaxTileLength( tile );
            // Keeps a multi-row scene inside the subset: with subSetLength 5 at index 3, at most 2
            // rows.
            maxLength = Mathf.Clamp( maxLength, 0, subSetLength - index );
            SceneMetaData tileMeta = FindAndAttachTile( tile, subSet, maxLength );
            // Null also comes back when the tile is already filled, for example by a RepeatX copy
            // or a blank.
            if( tileMeta == null ) continue; // Most probably cant find a valid tile to use at the moment
            if( tileMeta.Length > 1 )
            {
                // The rows a long scene covers get blanks, so later passes find them occupied.
                for( int extra = 1; extra < tileMeta.Length; extra++ ) 
                {
                    var levelTile = levelDef.GetTile( 0, levelDef.CurrentRow + index + extra ); 
                    levelTile.AttachBlank();
                }
            }
			if( tileMeta.RepeatX == true )
			{
				// Copies the scene onto column 1 for the same rows, so the column 1 pass skips
				// them.
				levelDef.GetTile( 1, levelDef.CurrentRow + index ).AttachTile( tileMeta, TileManager.TileType.Level );
				for( int extra = 1; extra < tileMeta.Length; extra++ ) // For extra repeating scenes
				{
					var levelTile = levelDef.GetTile( 1, levelDef.CurrentRow + index + extra ); 
					levelTile.AttachBlank();
				}
			}
            if( tileMeta.Length > 1 )
            {
                // Together with the loop's increment, this skips the blanked rows: a length-3
                // scene at index 0 moves the next index to 3.
                index += tileMeta.Length - 1;
            }
        }
        // Column 1's repeat count starts fresh instead of continuing from column 0's last scene.
        m_repeatData.Reset();
        for( int index = 0; index < subSetLength; index++ )
        {
			var tile = levelDef.GetTile( 1, levelDef.CurrentRow + index );
			if( tile == null )
			{
				Debug.LogError( "Could not find a free tile. Probably generating a level way too big." );
                remainingLength = 0;
				return;
			}
			int maxLength = levelDef.GetMaxTileLength( tile );
            maxLength = Mathf.Clamp( maxLength, 0, subSetLength - index );
            SceneMetaData tileMeta = FindAndAttachTile( tile, subSet, maxLength, false );
            if( tileMeta == null ) continue; // Most probably cant find a valid tile to use at the moment
            if( tileMeta.Length > 1 )
            {
                for( int extra = 1; extra < tileMeta.Length; extra++ ) 
                {
                    var levelTile = levelDef.GetTile( 1, levelDef.CurrentRow + index + extra ); 
                    levelTile.AttachBlank();
                }
            }
            if( tileMeta.Length > 1 )
            {
                index += tileMeta.Length - 1;
            }
        }
        // Finally Determine proper prefabs to use for each tile
        SetMetaData activeSet = m_setTracker.ActiveSet;
        for( int index = 0; index < subSetLength; index++ )
        {
			var tile0 = levelDef.GetTile( 0, levelDef.CurrentRow + index );
            var tile1 = levelDef.GetTile( 1, levelDef.CurrentRow + index );
            // Drawn once per row and shared by both columns, falling back to the schema default
            // when the set gives none.
            ResourcesObject groundPrefab = activeSet.GetGroundTile();
            if( groundPrefab == null ) 
            {
                groundPrefab = m_levelSchema.m_defaultGroundPrefab;
            }
            tile0.GroundPrefab = groundPrefab;
            tile1.GroundPrefab = groundPrefab;
        }
        // CurrentRow moves only here, after all three passes have addressed rows as CurrentRow +
        // index.
        levelDef.CurrentRow += subSetLength;
        m_previousSubsets.Add( subSet );
        remainingLength = remainingLength - subSetLength;
    }
    
	private SceneMetaData FindAndAttachTile( LevelDefinition.LevelTile levelTile, SubsetMetaData subSet, int maxLength = 4, bool allowRepeatOnX = true )
    {
        // An occupied tile returns null and leaves the repeat data unchanged.
        if( levelTile.Valid == true ) return null;
        SceneMetaData scene;
        // Once the last scene has hit its RepeatMax in a row, it is excluded; with RepeatMax 2
        // that happens after two consecutive uses.
        if( m_repeatData.IsDupeAllowed() == true )
        {
            scene = subSet.GetRandomWeightedTileExcluding( null, maxLength, allowRepeatOnX );
        }
        else
        {
            scene = subSet.GetRandomWeightedTileExcluding( m_repeatData.GetTile(), maxLength, allowRepeatOnX );
            if( scene == m_repeatData.GetTile() ) Debug.LogError( "Generated a dupe somehow?" );
        }
        if( scene == null ) 
        {
            Debug.LogError( "No tiles availble in set: " + subSet.name + ". Dupes were allowed: " + m_repeatData.IsDupeAllowed() + "." );
            //Forcing a random one (for debugging)
            scene = subSet.GetRandomWeightedTileExcluding( null, maxLength, allowRepeatOnX );
            if( scene == null ) 
            {
                Debug.LogError( "No tiles availble in set: " + subSet.name + ". Dupes were allowed: True. CATASTROPHIC ERROR.");
                return null;
            }
        }
        levelTile.AttachTile( scene, TileManager.TileType.Level );
        // Recording the scene grows its consecutive count or restarts it at 1 for a new scene.
        m_repeatData.SetTile( scene );
        return scene;
    }

	private void SetupPendingSection()
	{
		m_tiles.SetupPendingSection();
		CreateSectionEndTriggerVolume();
	}
    
	private GameObject CreateSectionEndTriggerVolume()
    {
		// Uses the same value that is sent to EnteredSection.
		var level_start_trigger_z = TILE_SIZE * m_levelDef.CurrentRow;
        Vector3 level_start_trigger_position = level_start_trigger_z * Vector3.forward;
		m_endSectionTrigger.transform.position = level_start_trigger_position;
        return null;
    }

	private void ActivatePendingTiles()
	{
		// The returned distance is used to pull the ship back and to report the origin move.
		var shiftValue = m_tiles.ActivatePending();
		
		// Same column normalization as ResetForRetry.
		var columnOffset = m_tileWrapper.ColumnOffset;
		var currentColumn = ((columnOffset + 256 + 2) % LEVEL_WIDTH) - 2; // clamp columnOffset to +/-2
		var realShiftValue = currentColumn - columnOffset; // this represents the difference between the current column value and the one we want to achieve
		
		if (currentColumn == 1)
		{
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.LEFT);
		}
		else if (currentColumn == -1)
		{
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.RIGHT);
		}
		else if (currentColumn == -2)
		{
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.RIGHT);
			m_tileWrapper.WrapTiles(TileWrapTrigger.WrapSide.RIGHT);
		}
		
		m_tiles.ShiftAllTiles(realShiftValue, true);
		m_tileWrapper.AdjustColumnOffset(realShiftValue);
		
		Vector3 move_back = Vector3.back * shiftValue;
		// The x part is the negated ship x, so for an unrotated body the translate brings it back
		// to x = 0 while moving it back along z.
		move_back.x = -Ship.Instance.BodyTransform.position.x;
		Ship.Instance.BodyTransform.Translate( move_back );
		GameEventManager.Instance.LevelOriginMoved( Vector3.forward * shiftValue );
		
		// The index is incremented here so the SelectSet that follows in SectionEndedScreenClear
		// targets the next section.
		m_setTracker.CurrentIndex++;
	}
	
	private void DisplayGUIMessage( string message )
	{
		Utils.LogToScreen( message, x_offset, y_offset );
		y_offset += LABEL_OFFSET;
	}
}
