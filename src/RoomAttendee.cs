/*
 * Serializable record of a room attendee; new ones start not marked Removed.
 */
using System;

[Serializable]
public class RoomAttendee
{

    public RoomAttendee()
    {
        Removed = false;
    }

    public string UID;
    public string AccountName;
    public int playerNumber;
    public int position;
    public bool Removed;
}
