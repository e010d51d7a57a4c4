/*
 * Single player, local multiplayer or server multiplayer; Single is the default.
 */
using System;

public enum PlayerMode
{
    Single,
    LocalMultiplayer,
    ServerMultiplayer
}
