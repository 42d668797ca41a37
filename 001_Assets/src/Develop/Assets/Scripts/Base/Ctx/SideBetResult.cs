/*
 * Stores the side-bet winner and each seat's pair rank; Reset sets the winner to 0 and every rank
 * to 99.
 */
using UnityEngine;

[System.Serializable]
public class SideBetResult
{
    public byte WinnerId;
    public byte P1PairRank;
    public byte P2PairRank;
    public byte P3PairRank;

    public SideBetResult()
    {
        Reset();
    }

    public void Reset()
    {
        WinnerId = 0;
        P1PairRank = 99;
        P2PairRank = 99;
        P3PairRank = 99;
    }
}
