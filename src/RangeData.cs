/*
 * Serialized index and value ranges. A non-positive end turns either range into a single value:
 * IsWithin then matches IndexStart exactly, and GetValue returns ValueStart. Otherwise GetValue
 * draws between ValueStart and ValueEnd from the level's random source.
 */
using UnityEngine;
using System;

[Serializable]
public class RangeData
{
	[SerializeField]
	private int IndexStart;
	[SerializeField]
	private int ValueStart;
	[SerializeField]
	private int IndexEnd = -1;
	[SerializeField]
	private int ValueEnd = -1;

	public RangeData(){}

	public bool IsWithin( int index )
	{
		if( IndexEnd <= 0 )
		{
			if( IndexStart == index ) return true;
		}

		if( IndexStart <= index && IndexEnd >= index ) return true;

		return false;
	}

	public int GetValue()
	{
		if( ValueEnd <= 0 ) return ValueStart;

		GameRandom rand = Game.Instance.LevelGenerator.LevelRandom;
		return rand.Range( ValueStart, ValueEnd + 1 );
	}
}
