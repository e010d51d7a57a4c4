using System;

public static partial class PlayerAutoRunMoves
{
    private static void initializeMoves()
    {
        throw new NotImplementedException("J19: recorded moves");
    }
}
