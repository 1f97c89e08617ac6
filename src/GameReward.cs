/*
 * Holds one reward as a type plus optional string and integer data; each constructor sets only the
 * fields it takes, leaving the rest null or zero, and rewards sort by type alone.
 */
using System;
using UnityEngine;

public class GameReward : IComparable
{
    public RewardType Type { get; private set; }
    public string DataString { get; private set; }
    public int DataInt { get; private set; }

    public GameReward(RewardType type)
    {
        Type = type;
    }

    public GameReward(RewardType type, int data)
    {
        Type = type;
        DataInt = data;
    }

    public GameReward(RewardType type, string dataString)
    {
        Type = type;
        DataString = dataString;
    }

    public GameReward(RewardType type, string dataString, int dataInt)
    {
        Type = type;
        DataString = dataString;
        DataInt = dataInt;
    }

    int IComparable.CompareTo(object otherObject)
    {
        // A non-GameReward argument throws InvalidCastException; a null one throws on the Type
        // access.
        GameReward otherGameReward = (GameReward)otherObject;
        return Type.CompareTo(otherGameReward.Type);
    }

    public override string ToString()
    {
        return String.Format("GameReward - Type:{0}, DataString:{1}, DataInt:{2}", Type.ToString(), DataString, DataInt);
    }
}
