using UnityEngine;

public class TileWrapper : MonoBehaviour
{
	private const int NUMBER_COLUMNS = 4;

	private LevelGenerator m_levelGenerator;

	[SerializeField]
	private int m_columnOffset;

	/// <summary>
	/// The number of columns the tiles have been shifted by.
	/// </summary>
	public int ColumnOffset
	{
		get { return m_columnOffset; }
		set {  m_columnOffset = value;  }
	}

	void Awake()
	{
		m_levelGenerator = GetComponentInParent<LevelGenerator>();
		ColumnOffset = 0;
	}

	void Start()
	{
	}

	public void Reset()
	{
		ColumnOffset = 0;
		transform.position = Vector3.zero;
	}

	public void AdjustColumnOffset(int value)
	{
		ColumnOffset += value;

		// Each column step moves the wrapper by one 2000-unit tile width.
		transform.position = Vector3.right * ColumnOffset * LevelGenerator.TILE_SIZE;
	}

	public void WrapTiles(TileWrapTrigger.WrapSide side)
	{
		if (side == TileWrapTrigger.WrapSide.LEFT)
		{
			// Moving left wraps the rightmost visible column (offset + 3); moving right wraps the
			// leftmost.
			int columnIndex = Normalise(ColumnOffset + NUMBER_COLUMNS - 1);

			transform.Translate(Vector3.left * LevelGenerator.TILE_SIZE);

			m_levelGenerator.ShiftColumn(columnIndex, -1);
			--ColumnOffset;
		}
		else
		{
			int columnIndex = Normalise(ColumnOffset);
			transform.Translate(Vector3.right * LevelGenerator.TILE_SIZE);

			m_levelGenerator.ShiftColumn(columnIndex, 1);
			++ColumnOffset;
		}
	}

	private int Normalise(int column)
	{
		// The remainder is made positive, so an offset however far left gives a column from 0 to 3
		return ((column % NUMBER_COLUMNS) + NUMBER_COLUMNS) % NUMBER_COLUMNS;
	}

}
