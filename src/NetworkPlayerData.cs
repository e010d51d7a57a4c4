/*
 * Serializable data shapes for networked play. A player message is stamped with a UTC creation
 * time and a fresh GUID. A hole's room status holds four ranked positions. A game info result
 * bundles network objects with that hole status.
 */
using System;

[Serializable]
public class NetworkPlayerData
{
    public NetworkPlayerData()
    {
        // Each new instance gets its own UTC time stamp and random id, so messages created
        // separately can be told apart.
        timeStamp = DateTime.Now.ToUniversalTime();
        uniqueId = System.Guid.NewGuid().ToString();
    }

    public string type;
    public DateTime timeStamp;
    public string objectId;
    public string accName;
    public string sessionId;
    public string objectName;
    public bool Ready;
    public string uniqueId;
    public bool isRace;
}


[Serializable]
public class HoleStatusResults
{
    public RoomStatus status;
    public PositionStatusResults _1st;
    public PositionStatusResults _2nd;
    public PositionStatusResults _3rd;
    public PositionStatusResults _4th;
}

[Serializable]
public class PositionStatusResults
{
    public string UID;
    public int playerNumber;
}

[Serializable]
public class GameInfoResults
{
    public NetworkObjectData[] Items;
    public HoleStatusResults Hole;
}
