/*
 * Returns a stored move string for a tour, course, hole and player, picked at random among the
 * keys that start with that dotted prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static partial class PlayerAutoRunMoves
{
    private static Dictionary<string, string> playerMoves = null;
    
    public static string GetFileData(int tourIndex, int courseIndex, int hole, int playerNumber)
    {
        // The table is filled lazily by initializeMoves on the first call.
        if (playerMoves == null)
        {
            initializeMoves();
        }

        var lookfor = string.Format("{0}.{1}.{2}.{3}", tourIndex, courseIndex, hole, playerNumber);

        // Ordering by fresh Guids shuffles the matches; FirstOrDefault gives null when none match.
        return playerMoves
            .Where(x => x.Key.StartsWith(lookfor))
            .OrderBy(x => Guid.NewGuid())
            .Select(x => x.Value)
            .FirstOrDefault();
    }
}
