/*
 * Data objects exchanged with the server and kept by the client. The structs are copied on
 * assignment, though arrays inside a copy still refer to the same instances. AutomatVO and
 * PlayerVO are classes shared by reference, and AutomatVO derives its properties and checks from
 * its arrays and current indexes.
 */
using System.Collections.Generic;

namespace SolleLor
{
    public struct LineWinVO
    {
        public int line;
        public long win;
        public int from;
        public int count;
        public uint symbol;
    }

    /// <summary>
    /// A value type, so storing it, as in PlayerVO.lastSpin, copies every field but shares the
    /// elements, wins and instantBonus arrays.
    /// </summary>
    public struct SpinVO
    {       
        public string error;
        public long balance;        
        public int lines;       
        public long bet;
        public uint[] elements;
        public LineWinVO[] wins;
        public long totalWin;
        public long scatterWin;
        public bool hasBonus;
        public long[] instantBonus;
        public int addFS;      
        public int totalFS;
        public int playedFS;
        public long winFS;
        public int linesFS;
        public long betFS;
    }

   

    public struct LoginVO
    {        
        public string uid;
        public string token;
        public long balance;
        public int level;
        public int restoreFS;        
        public int linesFS;
        public long betFS;
        public AutomatVO automatConfig;
    }

    public struct RiskVO
    {        
        public long balance;
        public long totalWin;
        public int round;
        public bool complete;
    }

    /// <summary>
    /// Machine config sent by the server at login, plus the client's own state (bet index, lines,
    /// last win, autoplay). A class, so both scenes edit the same object.
    /// </summary>
    public class AutomatVO
    {
        /// <summary>
        /// Indexed by curBetIndex through CurBet; HasLessBet and HasMoreBet keep stepping within 0
        /// to bets.Length - 1.
        /// </summary>
        public int[] bets;
        public int[][] linesRoutes;
        public float spinTime;
        public float spinAutoTime;
        public uint wild;
        public uint scatter;
        public uint instantBonus;
        public int[] fsAddByScatter;
        public int fsMultiplier;
        public uint[][] reels;
        /// <summary>
        /// May be null; HasWild then returns false instead of throwing.
        /// </summary>
        public Dictionary<uint, long[]> paytable;
        public int maxRiskRounds;
        public float[] riskWinProbabilityX2;
        public float[] riskWinProbabilityX4;
        public float[] ibTiers;
        public int[] ibWins;

        // Client state
        public int curBetIndex;
        /// <summary>
        /// Starts at 1, the lower bound SetLines enforces.
        /// </summary>
        public int curLines = 1;
        public long lastWin;
        public bool Autoplay { get; set; }

        public int CurBet
        {
            // Throws if curBetIndex is outside bets; IsPossibleBetIndex checks a candidate first,
            // e.g. with five bets only 0 to 4 pass.
            get { return bets[curBetIndex]; }
        }

        public int TotalReels
        {
            // One tape per reel, so the count of tapes is the number of reels.
            get { return reels.Length; }
        }

        public int TotalLines
        {
            get { return linesRoutes.Length; }
        }

        public bool HasWild()
        {
            return paytable != null && paytable.ContainsKey(wild);
        }

        public bool HasLessBet()
        {
            return curBetIndex > 0;
        }

        /// <summary>
        /// With five bets, index 4 returns false, so the last bet is the ceiling.
        /// </summary>
        public bool HasMoreBet()
        {
            return curBetIndex < bets.Length - 1;
        }

        public bool IsPossibleBetIndex(int index)
        {
            return index >= 0 && index < bets.Length;
        }

        /// <summary>
        /// Keeps the line count within 1..TotalLines, e.g. 0 gives 1 and 51 gives 50, and returns
        /// the value applied.
        /// </summary>
        public int SetLines(int lines)
        {
            // The lower bound is tested first, so with no line routes a request of 5 yields 0.
            if (lines < 1)
            {
                lines = 1;
            }
            else if (lines > TotalLines)
            {
                lines = TotalLines;
            }
            curLines = lines;
            return curLines;
        }
    }

    /// <summary>
    /// The player's data; restore values describe a free-spin round left unfinished at login.
    /// </summary>
    public class PlayerVO
    {
        public const long INITIAL_BALANCE = 10000;

        public int level;
        public long balance;
        public int initialFS;
        public int restoreLinesFS;
        public long restoreBetFS;
        public SpinVO lastSpin;
    }
}
