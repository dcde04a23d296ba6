/*
 * Simulates a game server locally: static methods hold a fixed slot configuration and the player's
 * balance, free-spin and risk state, persisting most of it in PlayerPrefs. Initialize must run
 * first to build config and load saved values. Spin charges the stake, draws three consecutive
 * strip positions per reel, scores each paid line with wild substitution, adds any instant bonus
 * prize and free spins, and seeds the risk game with the total win. Risk then doubles, quadruples
 * or forfeits that win round by round, adjusting the balance directly.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections.Generic;

namespace SolleLor
{
	// Server emulator.
	// All spin results, wild, scatters and currency are RANDOM.

	class ServerEmulator
	{
		/// <summary>
		/// PlayerPrefs keys under which the emulator keeps its state between sessions.
		/// </summary>
		private const string EMULATOR_BALANCE   = "EMULATOR_BALANCE";
        private const string EMULATOR_LEVEL     = "EMULATOR_LEVEL";
        private const string EMULATOR_UID       = "EMULATOR_UID";
        private const string EMULATOR_TOKEN     = "EMULATOR_TOKEN";
        private const string EMULATOR_TOTAL_FS  = "EMULATOR_TOTAL_FS";
        private const string EMULATOR_PLAYED_FS = "EMULATOR_PLAYED_FS";
        private const string EMULATOR_WIN_FS    = "EMULATOR_WIN_FS";
		private const string LINES_FS           = "LINES_FS";
		private const string BET_FS             = "BET_FS";
        
		private const int REWARDED_VIDEO_FUNDS = 1000;
        private const int INSTANT_BONUS_WIN_THRESHOLD = 1;
        private const float INSTANT_BONUS_PROBABILITY = 1.2f;

        /// <summary>
        /// Built by Initialize and read by Spin and Risk.
        /// </summary>
        static private AutomatVO config;
        
        static private long balance;
        static private string uid, token;
        static private int level;

        /// <summary>
        /// Reset by every Spin: riskBalance starts as that spin's total win and riskRound counts
        /// Risk calls since then.
        /// </summary>
        static private int riskRound;
        static private long riskBalance;

        /// <summary>
        /// Free-spin state: fsTotal is the number granted in the current run, fsPlayed those used,
        /// fsWin their accumulated win, and fsLines and fsBet the stake they replay.
        /// </summary>
        static private long fsWin;
        static private int fsTotal, fsPlayed, fsLines;
        static private long fsBet;


        #region Public methods

        public static void Initialize()
        {
            config = new AutomatVO
			{
				bets = new int[9] { 1, 2, 3, 5, 10, 15, 25, 50, 100 },
                linesRoutes = new int[50][] { new int[5] { 1, 4, 7, 10, 13 }, new int[5] { 0, 3, 6,  9, 12 }, new int[5] { 2, 5, 8, 11, 14 },
											  new int[5] { 0, 4, 8, 10, 12 }, new int[5] { 2, 4, 6, 10, 14 }, new int[5] { 0, 5, 6, 11, 12 },
                                              new int[5] { 2, 3, 8,  9, 14 }, new int[5] { 1, 4, 8, 10, 13 }, new int[5] { 1, 4, 6, 10, 13 },
                                              new int[5] { 2, 4, 7, 10, 12 }, new int[5] { 0, 4, 7, 10, 14 }, new int[5] { 0, 3, 8,  9, 12 },
                                              new int[5] { 2, 5, 6, 11, 14 }, new int[5] { 0, 4, 6, 10, 12 }, new int[5] { 2, 4, 8, 10, 14 },
                                              new int[5] { 1, 5, 6, 11, 13 }, new int[5] { 1, 3, 8,  9, 13 }, new int[5] { 0, 5, 8, 11, 12 },
                                              new int[5] { 2, 3, 6,  9, 14 }, new int[5] { 0, 5, 7, 11, 12 }, new int[5] { 2, 3, 7,  9, 14 },
                                              new int[5] { 2, 4, 7, 10, 14 }, new int[5] { 0, 4, 7, 10, 12 }, new int[5] { 1, 5, 7, 11, 13 },
                                              new int[5] { 1, 3, 7,  9, 13 }, new int[5] { 2, 3, 7, 11, 12 }, new int[5] { 0, 5, 7,  9, 14 },
                                              new int[5] { 1, 5, 7,  9, 13 }, new int[5] { 1, 3, 7, 11, 13 }, new int[5] { 2, 4, 6,  9, 13 },
                                              new int[5] { 0, 4, 8, 11, 13 }, new int[5] { 0, 3, 8, 11, 14 }, new int[5] { 2, 5, 6,  9, 12 },
                                              new int[5] { 0, 4, 6, 10, 14 }, new int[5] { 2, 4, 8, 10, 12 }, new int[5] { 1, 5, 8,  9, 12 },
                                              new int[5] { 0, 3, 7, 10, 14 }, new int[5] { 1, 3, 6, 11, 14 }, new int[5] { 2, 5, 7, 10, 12 },
                                              new int[5] { 2, 3, 6,  9, 12 }, new int[5] { 0, 5, 8, 11, 14 }, new int[5] { 0, 3, 6,  9, 14 },
                                              new int[5] { 2, 5, 8, 11, 12 }, new int[5] { 2, 4, 6,  9, 12 }, new int[5] { 0, 4, 8, 11, 14 },
                                              new int[5] { 0, 4, 7, 10, 13 }, new int[5] { 2, 4, 7, 10, 13 }, new int[5] { 1, 4, 7, 10, 12 },
                                              new int[5] { 1, 4, 7, 10, 14 }, new int[5] { 2, 5, 7,  9, 12 } },
                spinTime = 1.2f, spinAutoTime = 0.5f,
                wild = 9, scatter = 10, instantBonus = 11,
                fsAddByScatter = new int[3] { 20, 15, 10 }, fsMultiplier = 2,
                reels = new uint[5][],
                // Payments
                paytable = new Dictionary<uint, long[]>
                {
                    { 0, new long[3] { 50, 25, 10 } },
                    { 1, new long[3] { 50, 25, 10 } },
					{ 2, new long[3] { 100, 50, 15 } },
					{ 3, new long[3] { 100, 50, 15 } },
					{ 4, new long[3] { 200, 75, 20 } },
					{ 5, new long[3] { 200, 75, 20 } },
					{ 6, new long[4] { 300, 100, 25, 2 } },
					{ 7, new long[4] { 500, 150, 30, 2 } },
					{ 8, new long[4] { 1000, 200, 40, 3 } },
					{ 9, new long[4] { 5000, 500, 50, 5 } },
					{ 10, new long[0] },
					{ 11, new long[0] }
                },
				// Risk game
				maxRiskRounds = 5,
				riskWinProbabilityX2 = new float[5] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f },
				riskWinProbabilityX4 = new float[5] { 0.25f, 0.25f, 0.25f, 0.25f, 0.25f },
				// Instant bonus
				ibTiers = new float[10] { 100, 25, 11.1f, 6.25f, 4, 2.78f, 2.04f, 1.56f, 1.23f, 1 },
				ibWins  = new int[10]   { 15, 30, 45, 60, 75, 90, 105, 120, 135, 150 }
            };

			// Each strip is a circular list of symbol ids that GetRandomSpinResult reads three at
			// a time.
			config.reels[0] = new uint[32] { 10, 0, 7, 5, 1, 4, 2, 0, 5, 3, 6, 11, 4, 0, 8, 6, 3, 2, 4, 9, 1, 0, 7, 2, 4, 10, 3, 1, 5, 6, 8, 3 };
			config.reels[1] = new uint[32] { 0, 6, 8, 5, 2, 0, 7, 3, 1, 8, 5, 0, 7, 9, 3, 4, 2, 1, 5, 6, 10, 0, 3, 2, 1, 4, 6, 0, 8, 7, 2, 1 };
			config.reels[2] = new uint[32] { 7, 3, 4, 10, 2, 0, 3, 7, 5, 1, 8, 6, 3, 0, 2, 5, 4, 1, 11, 6, 7, 5, 1, 2, 4, 9, 6, 11, 3, 2, 0, 8 };
			config.reels[3] = new uint[32] { 7, 2, 9, 10, 3, 1, 2, 5, 8, 4, 1, 0, 5, 2, 3, 7, 0, 1, 6, 5, 2, 4, 3, 6, 1, 0, 4, 7, 5, 8, 0, 1 };
			config.reels[4] = new uint[32] { 1, 10, 8, 7, 2, 5, 11, 1, 6, 2, 5, 7, 3, 8, 0, 4, 5, 7, 9, 3, 6, 0, 4, 7, 1, 3, 8, 0, 11, 4, 2, 6 };

            // Balance 
            balance = long.Parse(PlayerPrefs.GetString(EMULATOR_BALANCE, PlayerVO.INITIAL_BALANCE.ToString()));
            uid     = PlayerPrefs.GetString(EMULATOR_UID, string.Empty);
            token   = PlayerPrefs.GetString(EMULATOR_TOKEN, string.Empty);
            level   = PlayerPrefs.GetInt(EMULATOR_LEVEL, 1);

            // Free spins
            fsTotal  = PlayerPrefs.GetInt(EMULATOR_TOTAL_FS, 0);
            fsPlayed = PlayerPrefs.GetInt(EMULATOR_PLAYED_FS, 0);
            // Long values such as this and the balance are saved as strings, since PlayerPrefs
            // only stores int, float and string; with nothing saved the given defaults apply.
            fsWin    = long.Parse(PlayerPrefs.GetString(EMULATOR_WIN_FS, "0"));
			// With nothing saved, a free-spin stake defaults to one line at bet 1.
			fsLines  = PlayerPrefs.GetInt(LINES_FS, 1);
			fsBet    = long.Parse(PlayerPrefs.GetString(BET_FS, "1"));
		}

        public static LoginVO Login(string userid, string usertoken)
        {
            // Only an empty id assigns and saves the fixed id and token; any other id leaves the
            // previously loaded uid and token in the response.
            if (userid == string.Empty)
            {
                uid = "emulator_id";
                PlayerPrefs.SetString(EMULATOR_UID, uid);

                token = "emulator_token";
                PlayerPrefs.SetString(EMULATOR_TOKEN, token);
            }
            
            // restoreFS reports free spins left from an interrupted run, e.g. fsTotal 10 and
            // fsPlayed 4 give 6, together with the stake they will replay.
            LoginVO data = new LoginVO
            {
                uid     = uid,
                token   = token,
                balance = balance,
                level   = level,
                automatConfig = config,
                restoreFS     = fsTotal - fsPlayed,
				linesFS       = fsLines,
				betFS         = fsBet
			};

            return data;
        }

        public static PlayerVO GetPlayerData()
        {
            PlayerVO data = new PlayerVO
            {
                level   = level,
                balance = balance
            };

            return data;
        }

        public static SpinVO Spin(int lines, long bet)
        {
            // During free spins the saved stake overrides the caller's and nothing is charged.
            if (fsTotal > 0)
            {
                lines = fsLines;
                bet   = fsBet;
			}
            else// Check total cost
            {
                // lines * bet is computed as long; if the balance can't cover it, an error
                // response carrying the unchanged balance is returned and no state changes.
                if (balance < (lines * bet))
                {
                    SpinVO error = new SpinVO
                    {
                        error   = ServerManager.ERROR_NOT_ENOUGH_MONEY,
                        balance = balance
                    };

                    return error;
                }

                balance -= (lines * bet);
            }

            SpinVO result = new SpinVO
            {
                balance = balance,
                elements = new uint[15],
                wins     = null,
                totalWin = 0,

                lines = lines,
                bet   = bet,

                error = string.Empty
            };

            // Get elements
            result.elements = GetRandomSpinResult();
			// Get wins
			result.wins = GetLinesWins(result.elements, result.lines, result.bet).ToArray();
            // Sum of all line wins, each already multiplied by the bet.
            result.totalWin = 0;
            for (int i = 0; i < result.wins.Length; i++)
            {
				result.totalWin += result.wins[i].win;
			}
            // Check instant bonus win
            result.instantBonus = GetInstantBonusWins(result.elements);
            // Only the first of the three instant bonus amounts counts toward the win, scaled by
            // the whole stake: a drawn 45 at 10 lines and bet 2 adds 900.
            if (result.instantBonus.Length > 0)
            {
                result.totalWin += result.instantBonus[0] * result.lines * result.bet;
            }

            // Check amount of added free spins
			result.addFS = GetFreeSpinsAmount(result.elements);
			// The stake that triggered free spins is saved so they replay it, including after a
			// restart.
			if (result.addFS > 0)
			{
                fsLines = lines;
                fsBet   = bet;

                PlayerPrefs.SetInt(LINES_FS, fsLines);
                PlayerPrefs.SetString(BET_FS, fsBet.ToString());
            }
            // If not in Free Spins then reset values
            if (fsTotal == 0)
            {
                // fsTotal still holds its value from before this spin, so this branch is a paid
                // spin: the counters restart and the run's total is just the spins won now.
                result.winFS  = fsWin  = 0;
                result.playedFS = fsPlayed = 0;
                result.totalFS  = fsTotal = result.addFS;
            }// In FS -> check values and update
            else
            {
                // In free spins the whole win, instant bonus included, is multiplied by
                // fsMultiplier before being added to the run total.
                result.totalWin *= config.fsMultiplier;
                fsWin += result.totalWin;
                result.winFS = fsWin;

                result.playedFS = ++fsPlayed;

                // Scatters landing during free spins extend the run.
                fsTotal += result.addFS;
				result.totalFS = fsTotal;
				// Free Spins finished, clear everything
				if (fsTotal <= fsPlayed)
				{
					// Once played catches up with total, e.g. fsTotal 10 and fsPlayed 10, the
					// counters clear so the next Spin charges the stake again; result still
					// carries this spin's totals.
					fsTotal = fsPlayed = 0;
					fsWin = 0;
				}
			}

            // Add Free Spins Win to balance
            result.balance += result.totalWin;

            // Clear risk game
            riskRound = 0;
            // The risk game starts from this spin's total win, which has already been credited to
            // the balance.
            riskBalance = result.totalWin;

            // Update player balance
            balance = result.balance;
			// Update balance data
			PlayerPrefs.SetString(EMULATOR_BALANCE, balance.ToString());
            PlayerPrefs.SetInt(EMULATOR_TOTAL_FS, fsTotal);
			PlayerPrefs.SetInt(EMULATOR_PLAYED_FS, fsPlayed);
			PlayerPrefs.SetString(EMULATOR_WIN_FS, fsWin.ToString());

			return result;
        }

        public static RiskVO Risk(string riskMode)
        {
            // Win probability comes from the table entry for the current round; any mode other
            // than RISK_X2 uses the X4 table and multiplier.
            float chance = (riskMode == ServerManager.RISK_X2) ? config.riskWinProbabilityX2[riskRound] : config.riskWinProbabilityX4[riskRound];
            long newWinValue = (UnityEngine.Random.value < chance) ? riskBalance * ((riskMode == ServerManager.RISK_X2) ? 2 : 4) : 0;
            // TRUE -> Lose
            if (newWinValue == 0)
            {
                // The stake at risk was already credited by Spin, so losing takes it back out of
                // the balance; with riskBalance 0 this branch changes nothing.
                balance  -= riskBalance;
                riskBalance = 0;
            }// FALSE ->Win
            else
            {
                // Only the difference is credited: risking 100 on X2 and winning adds 100, leaving
                // riskBalance at 200.
                balance += (newWinValue - riskBalance);
                riskBalance = newWinValue;
            }

            riskRound++;

			// The game is complete after a loss or after maxRiskRounds calls; riskRound also
			// indexes the probability tables.
			RiskVO result = new RiskVO
			{
                balance  = balance,
                totalWin = riskBalance,
                round    = riskRound,
                complete = (riskBalance == 0 || riskRound == config.maxRiskRounds)
            };

            PlayerPrefs.SetString(EMULATOR_BALANCE, balance.ToString());

            return result;
        }

        public static PlayerVO AddFunds(int val)
        {
			balance += val;

            PlayerVO data = new PlayerVO
            {
                level   = level,
                balance = balance
            };

			PlayerPrefs.SetString(EMULATOR_BALANCE, balance.ToString());

			return data;
		}

        #endregion

        #region Protected methods area

        /// <summary>
        /// Fills the 15 cells reel by reel, three per reel: each reel picks a random start and
        /// takes three consecutive strip ids, wrapping at the end, so start 31 on a 32-entry strip
        /// reads entries 31, 0 and 1.
        /// </summary>
        protected static uint[] GetRandomSpinResult()
        {
            uint[] elements = new uint[15];
            for (int reel = 0; reel < config.reels.Length; reel++)
            {
                int start = UnityEngine.Random.Range(0, 32);
                for (int step = 0; step < 3; step++)
                {
                    elements[reel * 3 + step] = config.reels[reel][(start + step) % config.reels[reel].Length];
                }
            }

            return elements;
        }

        protected static long[] GetInstantBonusWins(uint[] symbols)
        {
            int count = 0;
            for (int id = 0; id < symbols.Length; id++)
            {
                if (symbols[id] == config.instantBonus) count++;
			}
            // Fewer than three instant bonus symbols anywhere on the grid means no prize.
            if (count < 3) return new long[0];

            long[] results = new long[3];

            // ibTiers are relative weights; here they sum to about 154.96, so chance lands in [0,
            // 154.96).
            float chancesSum = 0;
			for (int i = 0; i < config.ibTiers.Length; i++)
			{
                chancesSum += config.ibTiers[i];
			}

			float chance = UnityEngine.Random.Range(0, chancesSum);
            float tierLowerBound = chancesSum;
			// Tiers are carved from the top of the range down: the first takes chance >= 54.96 and
			// pays ibWins[0], the second the next 25 below that, and so on, so tier i wins with
			// probability ibTiers[i] divided by the sum.
			for (int i = 0; i < config.ibTiers.Length; i++)
			{
				tierLowerBound -= config.ibTiers[i];
                if (chance >= tierLowerBound)
                {
                    results[0] = config.ibWins[i];
                    break;
                }
			}

            // The other two entries are drawn uniformly from ibWins and do not enter the win total
            // in Spin.
            for (int i = 1; i < results.Length; i++)
            {
                results[i] = config.ibWins[UnityEngine.Random.Range(0, config.ibWins.Length)];
            }

            return results;
        }

        protected static List<LineWinVO> GetLinesWins(uint[] symbols, int lines, long bet)
        {
            List<LineWinVO> wins = new List<LineWinVO>();
            int reels = config.TotalReels;

            for (int line = 0; line < lines; line++)
			{
				// Create values on this line
				uint[] values = new uint[reels];
				for (int reel = 0; reel < reels; reel ++)
				{
					values[reel] = symbols[config.linesRoutes[line][reel]];
				}

				// Calculate win for this line
				LineWinVO win = GetLineWin(values, 0, 1);
				if (win.win > 0)
				{
					// Update payment with bet multiplier
					win.win *= bet;
					// line is the zero-based route index.
					win.line = line;

					// Add calculated value to list
					wins.Add(win);
				}
            }

            return wins;
        }

        protected static int GetFreeSpinsAmount(uint[] symbols)
        {
            int count = 0;
			for (int id = 0; id < symbols.Length; id++)
			{
				if (symbols[id] == config.scatter) count++;
			}

			// The scatter count picks from fsAddByScatter by how far it is below TotalReels: with
			// TotalReels 5, five scatters give index 0 (20 spins), three give index 2 (10), and
			// fewer than three give 0.
			return (config.TotalReels - count < config.fsAddByScatter.Length) ? config.fsAddByScatter[config.TotalReels - count] : 0;
		}

		#region Static

		/// <summary>
		/// Gets the index, count matching and symbol of the line.
		/// </summary>
		/// <returns>The line win.</returns>
		/// <param name="symbols">Collumn of symbols.</param>
		/// <param name="from">Starting position.</param>
		/// <param name="delta">Route for counting.</param>
		protected static LineWinVO GetLineWin(uint[] symbols, int from = 0, int delta = 1)
		{
			// count starts at 1 because the first symbol always belongs to the run.
			LineWinVO win = new LineWinVO { from = from, count = 1 };
			int j = from;

			// First - count all matching symbols
			uint origin = symbols[j]; j += delta;
			// Walks from 'from' in steps of delta while CompareElements matches; it may replace
			// origin when the run began with wilds, so origin ends as the symbol the run actually
			// pays for.
			int symbolsLength = config.TotalReels;
			for (; j > -1 && j < symbolsLength; j += delta)
			{
				if (CompareElements(ref origin, symbols[j]) == false)
                    break;

                win.count++;
			}

            if (config.HasWild())
            {
				int matchingCount = 0;
				j = from;
				for (; j < symbolsLength && j > -1; j += delta)
				{
					if (symbols[j] == config.wild)
					{
						matchingCount++;
					} else break;
				}

				long winByWilds = GetWinByCombination(config.wild, matchingCount);
				long winByOrigin = GetWinByCombination(origin, win.count);
				if (winByOrigin > winByWilds)
				{
					// Get win with indeed symbol
					win.win = winByOrigin;
					win.symbol = origin;
				}
				else
				{
					// Get win with wild symbol
					win.count = matchingCount;
					win.win = winByWilds;
					win.symbol = config.wild;
				}
            }

			return win;
		}

		/// <summary>
		/// Scatters never combine with wilds: a wild matches any origin except scatter, and a wild
		/// origin adopts the first non-scatter target, so later symbols must match that.
		/// </summary>
		protected static bool CompareElements(ref uint origin, uint target)
		{
			// The same symbol -> match =)
			if (origin == target) return true;

			// Wild symbol, but not scatter -> match =)
			if (target == config.wild && origin != config.scatter) return true;

			// Wild is origin so we have to reset origin value
			if (origin == config.wild && target != config.scatter)
			{
				origin = target;
				return true;
			}

			return false;
		}

		/// <summary>
		/// The paytable row is indexed by TotalReels - count, so the longest run reads index 0;
		/// rows shorter than that index, such as the empty scatter and instant bonus rows, pay 0.
		/// </summary>
		protected static long GetWinByCombination(uint symbol, int count)
		{
			long amount = 0;
			if (config.paytable[symbol].Length > (config.TotalReels - count))
			{
				amount = config.paytable[symbol][config.TotalReels - count];
			}

			return amount;
		}

		#endregion

		static private T GetRandomSymbol<T>(T[] array)
		{
			int rand = UnityEngine.Random.Range(0, array.Length);

			return array[rand];
		}

		static private T GetRandomSymbolExcept<T>(T[] array, T[] except = null)
		{
			except = except ?? new T[0];
			T value = array[UnityEngine.Random.Range(0, array.Length)];
			while (except.Contains(value) == true)
			{
				value = array[UnityEngine.Random.Range(0, array.Length)];
			}

			return value;
		}

		#endregion
	}
}
