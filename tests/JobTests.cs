/*
 * Drives Example.Game through text commands such as "wait 1", "click spinButton", "key space",
 * "swipe down" and "tap 7", and reads the plain-text screen each command returns, one "name:
 * value" entry per line. The nested Play helpers start games, send commands and parse values,
 * buttons, sounds and the reels grid from that text. Play.Start clears PlayerPrefs and the store's
 * static fields, so a test begins as a new player; keep: true instead models a relaunch on the
 * same device. Spin grids on screen are compared with the result the game logs to the console,
 * which the Play.Do overload with an out parameter captures. The balances and wins asserted follow
 * from the seed passed to Start, so changing a seed, a step or a wait changes the numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// One test per job of shared/JOBS.md, driven through the example's commands and read off its
// screen as a player would. Seeds were picked for the outcome each job needs.
public class JobTests
{
    /// <summary>
    /// Helpers shared by all tests; every parse goes through Lines, so each screen line is read on
    /// its own.
    /// </summary>
    static class Play
    {
        /// <summary>A fresh device (cleared prefs) unless keep; a fresh store either way.</summary>
        public static Example.Game Start(int seed, bool keep = false)
        {
            // Without this, values an earlier test saved in PlayerPrefs (USER_ID, bet and lines,
            // sound switches, EMULATOR_BALANCE) would carry over; keep: true leaves them in place
            // to model a relaunch.
            if (!keep) PlayerPrefs.DeleteAll();
            // Both fields are non-public statics that outlive any Game, so they are nulled by
            // reflection; if either name changes, GetField returns null and SetValue throws a
            // NullReferenceException here.
            foreach (string field in new[] { "StoreController", "StoreExtensionProvider" })
                typeof(SolleLor.AndroidPuchase).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return new Example.Game(seed);
        }

        /// <summary>Runs the commands; returns what the last one printed.</summary>
        public static string Do(Example.Game game, params string[] commands)
        {
            // With no commands the result is string.Empty; earlier screens are dropped and only
            // the last is kept.
            string output = string.Empty;
            foreach (string command in commands) output = game.Do(command);
            return output;
        }

        /// <summary>
        /// Sends one command the given number of times and returns only the final screen; a count
        /// of 0 gives string.Empty.
        /// </summary>
        public static string Repeat(Example.Game game, string command, int times)
        {
            return Do(game, Enumerable.Repeat(command, times).ToArray());
        }

        /// <summary>Runs the commands; returns the last screen, and what went to the console.</summary>
        public static string Do(Example.Game game, out string console, params string[] commands)
        {
            // Console output is swapped for a StringWriter so the game's log lines can be read by
            // Server; the finally puts the old writer back and fills console even when a command
            // throws, so later tests never write into this writer.
            TextWriter old = Console.Out;
            var writer = new StringWriter();
            Console.SetOut(writer);
            try { return Do(game, commands); }
            finally { Console.SetOut(old); console = writer.ToString(); }
        }

        /// <summary>The text after "name: " on the screen, or null.</summary>
        public static string Val(string screen, string name)
        {
            // Matches only at the start of a trimmed line, so asking for "winTF" never hits
            // "lineWinTF: 10"; the value is everything after the first ": ", e.g. "  balanceTF: 10
            // 000" gives "10 000", and a line holding several entries returns the rest of the
            // line.
            string line = Lines(screen).FirstOrDefault(l => l.TrimStart().StartsWith(name + ": "));
            return line == null ? null : line.Substring(line.IndexOf(": ") + 2);
        }

        /// <summary>The buttons line as entries such as "spinButton on".</summary>
        public static string[] Buttons(string screen)
        {
            // A missing buttons line gives an empty array rather than null, so Contains and
            // DoesNotContain fail or pass as assertions instead of throwing.
            return (Val(screen, "buttons") ?? string.Empty).Split(", ", StringSplitOptions.RemoveEmptyEntries);
        }

        public static string[] Sounds(string screen)
        {
            // Same parse for the sounds line; a sound heard more than once appears as repeated
            // entries, which Job06 counts.
            return (Val(screen, "sounds") ?? string.Empty).Split(", ", StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>The reels grid, column by column as the server counts (cell = column × 3 + row).</summary>
        public static uint[] Grid(string screen)
        {
            // Each "reels: " line is one row; Substring(7) skips that seven-character prefix
            // before the ids are parsed.
            uint[][] rows = Lines(screen).Where(l => l.StartsWith("reels: "))
                .Select(l => l.Substring(7).Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToArray()).ToArray();
            // Exactly three rows are required; any other count fails the test here rather than in
            // the indexing below.
            Assert.Equal(3, rows.Length);
            // Transposes rows into column-major order: cell 7 is column 7 / 3 = 2, row 7 % 3 = 1,
            // the cell Job09 taps; 15 cells need five ids per row, or the indexing throws.
            return Enumerable.Range(0, 15).Select(cell => rows[cell % 3][cell / 3]).ToArray();
        }

        /// <summary>The symbols of the last spin result the game logged.</summary>
        public static uint[] Server(string console)
        {
            // Last takes the newest log line that mentions TotalWin, so spins logged earlier in
            // the same capture are ignored; it throws when there is none.
            string line = Lines(console).Last(l => l.StartsWith("log: ") && l.Contains("TotalWin"));
            // The group is the run of digits and spaces between "log: " and the first period, e.g.
            // "log: 1 2 3." gives [1, 2, 3]; with no match the value is empty and so is the array.
            return Regex.Match(line, @"^log: ([\d ]+)\.").Groups[1].Value.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(uint.Parse).ToArray();
        }

        static IEnumerable<string> Lines(string text)
        {
            // Trimming '\r' keeps Windows line endings out of the values compared below.
            return text.Split('\n').Select(l => l.TrimEnd('\r'));
        }
    }

    static string Val(string screen, string name) => Play.Val(screen, name);

    [Fact]
    public void Job01_Start_SplashThenReelsWithBalanceAndTexts()
    {
        var game = Play.Start(1);
        // Waits add up in game time: the splash is checked at 1 s and the reels at 2.5 s, which is
        // why most tests open with "wait 2.5".
        string screen = game.Do("wait 1");
        Assert.Equal("00.Splash", Val(screen, "scene"));
        Assert.Contains("splashImage: splash", screen);

        screen = game.Do("wait 1.5");
        Assert.Equal("01.Reels", Val(screen, "scene"));
        Assert.Equal("10 000", Val(screen, "balanceTF"));
        Assert.Equal("1", Val(screen, "betTF"));
        Assert.Equal("1", Val(screen, "linesTF"));
        Assert.Equal("1", Val(screen, "totalBetTF"));
        Assert.Equal("Total bet", Val(screen, "totalBetLabel"));
        Assert.Equal("Last win", Val(screen, "winLabel"));
        Assert.Equal("SPIN", Val(screen, "spinTF"));
        // The id saved by the first start is what the relaunch below must reuse.
        string identity = PlayerPrefs.GetString("USER_ID");
        Assert.NotEqual(string.Empty, identity);
        // One spin at total bet 1 takes the account from 10 000 to the 9 999 the relaunch must
        // show.
        Play.Do(game, "click spinButton", "wait 3");

        // A second start logs in as the same player and sees the same account.
        screen = Play.Do(Play.Start(1, keep: true), "wait 2.5");
        Assert.Equal(identity, PlayerPrefs.GetString("USER_ID"));
        Assert.Equal("9 999", Val(screen, "balanceTF"));

        // The UI culture is restored in the finally so a failed assertion cannot leave Russian
        // texts for later tests.
        CultureInfo ui = CultureInfo.CurrentUICulture;
        try
        {
            CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
            // Without keep the prefs are cleared, so this is a new player who sees the localized
            // labels.
            screen = Play.Do(Play.Start(1), "wait 2.5");
            Assert.Equal("КРУТИТЬ", Val(screen, "spinTF"));
            Assert.Equal("Общая ставка", Val(screen, "totalBetLabel"));
            Assert.Equal("Последний выигрыш", Val(screen, "winLabel"));
        }
        finally { CultureInfo.CurrentUICulture = ui; }
    }

    [Fact]
    public void Job02_Spin_ChargesShowsServerGridLineWinsAndBalance()
    {
        var game = Play.Start(1);
        Play.Do(game, "wait 2.5");
        // Four clicks raise lines from 1 to 5, so each spin below costs 5 × 1.
        Play.Repeat(game, "click linesPlusButton", 4);
        string screen = Play.Do(game, out string console, "click spinButton", "wait 2");
        // The reels must show exactly the symbols the server logged for this spin.
        Assert.Equal(Play.Server(console), Play.Grid(screen));
        Assert.Equal("9 995", Val(screen, "balanceTF"));   // 5 lines × 1 charged
        Assert.Equal("12", Val(screen, "winTF"));          // lines pay 10 + 2
        Assert.Equal("10", Val(screen, "lineWinTF"));
        Assert.StartsWith("line ", Val(screen, "lines"));   // the winning line is drawn
        // A second later the display has moved on to the other winning line's 2.
        Assert.Equal("2", Val(game.Do("wait 1"), "lineWinTF"));

        // Space collects the win and spins again; a swipe down spins too.
        Assert.Equal("10 007", Val(Play.Do(game, "key space", "show"), "balanceTF"));
        // After collecting, 9 995 + 12 = 10 007; the spin Space started then charges 5 and wins
        // nothing, leaving 10 002.
        screen = Play.Do(game, out console, "wait 3");
        Assert.Equal(Play.Server(console), Play.Grid(screen));
        Assert.Equal("10 002", Val(screen, "balanceTF"));
        // 10 002 - 5 = 9 997 after the swipe's spin.
        screen = Play.Do(game, out console, "swipe down", "wait 3");
        Assert.Equal(Play.Server(console), Play.Grid(screen));
        Assert.Equal("9 997", Val(screen, "balanceTF"));
    }

    [Fact]
    public void Job03_Stop_ButtonOrSpaceStopsReelsEarlyOnResult()
    {
        var game = Play.Start(3);
        Play.Do(game, "wait 2.5");
        // At 0.3 s the spin is still running, so the stop button is shown in place of spin.
        string screen = Play.Do(game, out string console, "click spinButton", "wait 0.3");
        Assert.Contains("stopButton on", Play.Buttons(screen));
        // Stopping lets the reels settle within 0.4 s on the logged result.
        screen = Play.Do(game, "click stopButton", "wait 0.4");
        Assert.Contains("spinButton on", Play.Buttons(screen));
        Assert.Equal(Play.Server(console), Play.Grid(screen));

        // Unstopped, a spin still runs at 0.7 s; Space stops it.
        screen = Play.Do(game, out console, "key space", "wait 0.7");
        Assert.Contains("stopButton on", Play.Buttons(screen));
        screen = Play.Do(game, "key space", "wait 0.4");
        Assert.Contains("spinButton on", Play.Buttons(screen));
        Assert.Equal(Play.Server(console), Play.Grid(screen));
        // 10 000 minus two spins at total bet 1 gives 9 998.
        Assert.Equal("9 998", Val(screen, "balanceTF"));
    }

    [Fact]
    public void Job04_BetAndLines_WithinLimitsAndKeptOnNextStart()
    {
        var game = Play.Start(1);
        string screen = Play.Do(game, "wait 2.5");
        Assert.Contains("betMinusButton off", Play.Buttons(screen));
        // Nine clicks from 1 reach 100, the top step, where plus is disabled; "show" returns the
        // screen after the last click.
        screen = Play.Do(game, Enumerable.Repeat("click betPlusButton", 9).Append("show").ToArray());
        Assert.Equal("100", Val(screen, "betTF"));
        Assert.Contains("betPlusButton off", Play.Buttons(screen));
        // 55 clicks overshoot the 50-line top to check that it holds; 100 × 50 = 5 000.
        screen = Play.Do(game, Enumerable.Repeat("click linesPlusButton", 55).Append("show").ToArray());
        Assert.Equal("50", Val(screen, "linesTF"));
        Assert.Equal("5 000", Val(screen, "totalBetTF"));
        screen = Play.Do(game, Enumerable.Repeat("click betMinusButton", 9).Append("show").ToArray());
        Assert.Equal("1", Val(screen, "betTF"));
        Assert.Contains("betMinusButton off", Play.Buttons(screen));
        // 55 clicks down must stop at one line, not go to zero or below.
        screen = Play.Do(game, Enumerable.Repeat("click linesMinusButton", 55).Append("show").ToArray());
        Assert.Equal("1", Val(screen, "linesTF"));

        Play.Repeat(game, "click betPlusButton", 5);       // 1, 2, 3, 5, 10, 15
        // Two clicks take lines from 1 to 3: 15 × 3 = 45.
        screen = Play.Do(game, "click linesPlusButton", "click linesPlusButton", "show");
        Assert.Equal("45", Val(screen, "totalBetTF"));
        // Relaunch with kept prefs: bet and lines must come back as they were left.
        screen = Play.Do(Play.Start(1, keep: true), "wait 2.5");
        Assert.Equal("15", Val(screen, "betTF"));
        Assert.Equal("3", Val(screen, "linesTF"));
        Assert.Equal("45", Val(screen, "totalBetTF"));
    }

    [Fact]
    public void Job05_MaxBet_PicksLargestTotalTheBalanceCovers()
    {
        var game = Play.Start(2);
        // With 10 000 the largest total is the top of both ranges, 100 × 50 = 5 000.
        string screen = Play.Do(game, "wait 2.5", "click maxBetButton", "show");
        Assert.Equal("100", Val(screen, "betTF"));
        Assert.Equal("50", Val(screen, "linesTF"));
        Assert.Equal("5 000", Val(screen, "totalBetTF"));

        // Two spins of 5 000 (the first wins 1 000) leave 1 000: 25 × 40 covers it exactly.
        screen = Play.Do(game, "click spinButton", "wait 4", "click spinButton", "wait 4");
        Assert.Equal("1 000", Val(screen, "balanceTF"));
        screen = Play.Do(game, "click maxBetButton", "show");
        Assert.Equal("1 000", Val(screen, "totalBetTF"));
        Assert.Equal("25", Val(screen, "betTF"));
        Assert.Equal("40", Val(screen, "linesTF"));
    }

    [Fact]
    public void Job06_Autoplay_SpinsByItselfUntilOffOrPlayerAction()
    {
        var game = Play.Start(1);
        Play.Do(game, "wait 2.5");
        // Three or more reel_spin sounds within 6 s show several spins ran unprompted.
        string screen = Play.Do(game, "click autoInactiveButton", "wait 6");
        Assert.Contains("autoActiveButton on", Play.Buttons(screen));
        Assert.True(Play.Sounds(screen).Count(s => s == "reel_spin") >= 3, screen);
        Assert.Equal("9 995", Val(screen, "balanceTF"));

        screen = Play.Do(game, "click autoActiveButton", "wait 3");
        Assert.Contains("autoInactiveButton on", Play.Buttons(screen));
        // The balance is read once autoplay is off; three more seconds must leave it unchanged and
        // play no reel sound.
        string balance = Val(screen, "balanceTF");
        screen = game.Do("wait 3");
        Assert.Equal(balance, Val(screen, "balanceTF"));
        Assert.DoesNotContain("reel_spin", Play.Sounds(screen));

        // Space is a player's action: one spin, then autoplay is off.
        Play.Do(game, "click autoInactiveButton", "wait 1", "key space", "wait 3");
        // After the single spin Space started, autoplay must be off and no further spin heard.
        screen = game.Do("wait 3");
        Assert.Contains("autoInactiveButton on", Play.Buttons(screen));
        Assert.DoesNotContain("reel_spin", Play.Sounds(screen));
    }

    [Fact]
    public void Job07_NotEnoughMoney_DialogOpensShopAndCloses()
    {
        var game = Play.Start(2);
        // Seed 2 with max bet repeats Job05's two spins down to 1 000, so the third spin of 5 000
        // cannot be paid and opens the dialog.
        string screen = Play.Do(game, "wait 2.5", "click maxBetButton", "click spinButton", "wait 4",
            "click spinButton", "wait 4", "click spinButton", "wait 1");
        Assert.Equal("1 000", Val(screen, "balanceTF"));
        Assert.Equal("NOT ENOUGH COINS", Val(screen, "titleTF"));
        Assert.Equal("ADD COINS", Val(screen, "bigButtonTF"));

        // ADD COINS swaps the dialog for the shop, whose medium pack shows 5 000.
        screen = Play.Do(game, "click bigButton", "wait 1");
        Assert.Null(Val(screen, "titleTF"));
        Assert.Equal("Add coins", Val(screen, "title"));
        Assert.DoesNotContain("spinButton on", Play.Buttons(screen));   // the shop's dark background stays
        Assert.Equal("5 000", Val(screen, "mediumAmountTF"));

        // Closing the shop and pressing spin again reopens the dialog, since total bet is still 5
        // 000.
        screen = Play.Do(game, "click closeButton", "wait 1", "click spinButton", "wait 1");
        Assert.Equal("NOT ENOUGH COINS", Val(screen, "titleTF"));
        screen = Play.Do(game, "click closeButton", "wait 1");
        Assert.Null(Val(screen, "titleTF"));
        Assert.DoesNotContain("closeButton on", Play.Buttons(screen));
        // Nothing was charged while the dialog was up.
        Assert.Equal("1 000", Val(screen, "balanceTF"));
    }

    [Fact]
    public void Job08_FreeSpins_PopupsFreeDoubledSpinsRetriggerRestoreAndEnd()
    {
        var game = Play.Start(3549);
        // Lines go from 1 to 3 and bet from 1 to 2, so total bet is 6.
        Play.Do(game, "wait 2.5", "click linesPlusButton", "click linesPlusButton", "click betPlusButton");
        string screen = Play.Do(game, "click spinButton", "wait 4");   // three scatters
        Assert.Equal("START", Val(screen, "spinTF"));
        // Split yields one more part than there are marks, so Length - 1 counts the frame marks,
        // here three.
        Assert.Equal(3, Val(screen, "lines").Split("frame FFEB04").Length - 1);   // the scatters are framed
        // 10 000 - 6 = 9 994; the scatters themselves pay nothing.
        Assert.Equal("9 994", Val(screen, "balanceTF"));
        // Clicking START opens the free-spins popup.
        screen = Play.Do(game, "click spinButton", "wait 1");
        Assert.Equal("You won free spins!", Val(screen, "topTF"));
        Assert.Equal("10", Val(screen, "fsAmountTF"));

        screen = Play.Do(game, "click actionButton", "wait 3");
        Assert.Equal("Free spins", Val(screen, "totalBetLabel"));
        // During free spins totalBetTF counts spins left instead of the bet.
        Assert.Equal("9", Val(screen, "totalBetTF"));            // spins left
        Assert.Equal("9 994", Val(screen, "balanceTF"));         // nothing charged
        screen = game.Do("wait 5");
        Assert.Equal("40 x 2", Val(screen, "winTF"));            // 3 lines at bet 2, doubled
        // 9 994 + 40 × 2 = 10 074.
        Assert.Equal("10 074", Val(screen, "balanceTF"));
        screen = game.Do("wait 10");                              // a retrigger
        Assert.Equal("More free spins!", Val(screen, "topTF"));
        Assert.Equal("10", Val(screen, "fsAmountTF"));
        // 14 spins are left after the retrigger's extra 10.
        Assert.Equal("14", Val(screen, "totalBetTF"));
        Play.Do(game, "click actionButton", "wait 1");

        // Quit in the middle: the next start offers the rest on the same lines and bet, and plays
        // it with the balance below lines × bet, since free spins cost nothing.
        PlayerPrefs.SetString("EMULATOR_BALANCE", "4");
        // A relaunch with kept prefs carries the unfinished round and the balance of 4 just
        // written.
        game = Play.Start(1, keep: true);
        screen = Play.Do(game, "wait 2.5");
        Assert.Equal("Your free spins are waiting!", Val(screen, "topTF"));
        // One fewer than the 14 shown at the retrigger.
        Assert.Equal("13", Val(screen, "fsAmountTF"));
        Assert.Equal("3", Val(screen, "linesTF"));
        Assert.Equal("2", Val(screen, "betTF"));
        screen = Play.Do(game, "key space", "wait 40");
        // 340 covers the whole round, so 340 - 260 = 80 came before the quit, the doubled 40 shown
        // earlier.
        Assert.Equal("340", Val(screen, "winSummTF"));           // the whole round's win
        Assert.Equal("264", Val(screen, "balanceTF"));            // 4 + the 260 won after the restart
        screen = Play.Do(game, "click actionButton", "wait 1");
        Assert.Equal("Total bet", Val(screen, "totalBetLabel"));
        // Back to the normal bet display: 3 lines × 2 = 6.
        Assert.Equal("6", Val(screen, "totalBetTF"));
    }

    [Fact]
    public void Job09_InstantBonus_TapBangsShowsPrizesFirstIsWon()
    {
        var game = Play.Start(224);
        Play.Do(game, "wait 2.5", "click linesPlusButton", "click linesPlusButton");
        string screen = Play.Do(game, "click spinButton", "wait 4");
        Assert.Equal("Choose a bonus!", Val(screen, "bigWinText"));
        uint[] grid = Play.Grid(screen);
        // The tap below targets cell 7, which must hold symbol 11 for this seed.
        Assert.Equal(11u, grid[7]);

        // tap takes a cell index in Grid's column-major order.
        screen = Play.Do(game, "tap 7", "wait 0.5");
        Assert.Equal("30", Val(screen, "instantBonusText0"));
        Assert.Equal("90", Val(screen, "winTF"));                // 30 × 3 lines × 1
        screen = game.Do("wait 1");
        // The other two prizes are revealed a second later; they are shown, not paid.
        Assert.Equal("60", Val(screen, "instantBonusText1"));
        Assert.Equal("105", Val(screen, "instantBonusText2"));
        screen = Play.Do(game, "wait 3", "click spinButton", "show");
        // 10 000 - 3 + 90 = 10 087, so neither 60 nor 105 was added.
        Assert.Equal("10 087", Val(screen, "balanceTF"));
        // Single throws unless exactly one object carries this name.
        Transform prize = Engine.Objects.Single(o => o.name == "instantBonusText0").transform;
        Vector3 scale = prize.localScale;
        // Were the pulse still running, localScale would change over these 0.3 s; Assert.Equal
        // compares the three floats exactly.
        game.Do("wait 0.3");
        Assert.Equal(scale, prize.localScale);                  // its pulse stopped when it was hidden
    }

    [Fact]
    public void Job10_Risk_WonAndLostRoundsHistoryAndTakeWin()
    {
        var game = Play.Start(1);
        Play.Do(game, "wait 2.5");
        Play.Repeat(game, "click linesPlusButton", 4);
        // Same seed and five lines as Job02, so the spin wins the 12 put at risk.
        string screen = Play.Do(game, "click spinButton", "wait 2", "click riskButton", "wait 1");
        Assert.Equal("02.Risk", Val(screen, "scene"));
        Assert.Equal("Current win: 12", Val(screen, "nowWinTF"));
        // A colour guess doubles and a suit guess quadruples: 12 × 2 = 24, 12 × 4 = 48.
        Assert.Equal("Win 24", Val(screen, "willbeX2WinTF"));
        Assert.Equal("Win 48", Val(screen, "willbeX4WinTF"));

        // Red wins on a hearts card, doubling 12 to 24.
        screen = Play.Do(game, "click redButton", "wait 1.5");
        Assert.Equal("You won!", Val(screen, "infoTF"));
        Assert.Contains("card: card_hearts", screen);
        screen = game.Do("wait 2");
        Assert.Equal("Current win: 24", Val(screen, "nowWinTF"));
        Assert.Contains("history0: hearts", screen);

        // A wrong suit loses the whole 24 and returns to the reels.
        screen = Play.Do(game, "click heartsButton", "wait 1.5");
        Assert.Equal("You lost!", Val(screen, "infoTF"));
        screen = game.Do("wait 3");
        Assert.Equal("01.Reels", Val(screen, "scene"));
        Assert.Equal("9 995", Val(screen, "balanceTF"));         // 10 000 - 5 + 12 + 12 - 24

        // The history is kept; take win returns with the stake.
        game = Play.Start(1, keep: true);
        screen = Play.Do(game, "wait 2.5", "click spinButton", "wait 2", "click riskButton", "wait 1");
        // Newest first: history0 is the card of the lost round, history1 the earlier hearts.
        Assert.Contains("history0: clubs, history1: hearts", screen);
        screen = Play.Do(game, "click takeWinButton", "wait 1");
        Assert.Equal("01.Reels", Val(screen, "scene"));
        // Lines stay at 5 from the kept prefs: 9 995 - 5 + 12 = 10 002 once the win is taken.
        Assert.Equal("10 002", Val(screen, "balanceTF"));
    }

    [Fact]
    public void Job11_Paytable_PayoutsPagesCloseAndPrivacyLink()
    {
        var game = Play.Start(1);
        string screen = Play.Do(game, "wait 2.5", "click infoButton", "wait 0.5");
        Assert.Equal("PAYOUTS", Val(screen, "titleTF"));
        Assert.Equal("x5 / x4 / x3", Val(screen, "symbolCounts0"));
        Assert.Equal("50 / 25 / 10", Val(screen, "symbolWins0"));
        // This symbol pays for four counts, one more than symbol 0.
        Assert.Equal("5 000 / 500 / 50 / 5", Val(screen, "symbolWins9"));
        Assert.Contains("prevPageButton off", Play.Buttons(screen));

        Assert.Equal("SPECIAL SYMBOLS", Val(Play.Do(game, "click nextPageButton", "wait 0.5"), "titleTF"));
        Assert.Equal("PAYOUTS", Val(Play.Do(game, "click prevPageButton", "wait 0.5"), "titleTF"));
        // Swipes turn pages just as the arrow buttons do.
        Assert.Equal("SPECIAL SYMBOLS", Val(Play.Do(game, "swipe left", "wait 0.5"), "titleTF"));
        Assert.Equal("PAYOUTS", Val(Play.Do(game, "swipe right", "wait 0.5"), "titleTF"));

        // The privacy button's effect is checked only as an "open url:" line on the console.
        Play.Do(game, out string console, "click privacyButton");
        Assert.Contains("open url: http", console);
        screen = Play.Do(game, "click continueButton", "wait 0.5");
        Assert.Null(Val(screen, "titleTF"));
        screen = Play.Do(game, "click infoButton", "wait 0.5");
        Assert.Equal("PAYOUTS", Val(screen, "titleTF"));
        // Escape must close the paytable, not open the exit dialog.
        screen = Play.Do(game, "key escape", "wait 0.5");
        Assert.Null(Val(screen, "titleTF"));
        Assert.Null(Val(screen, "descriptionTF"));              // Escape closed it, no exit dialog
    }

    [Fact]
    public void Job12_Shop_FreePackAfterVideoAndPaidPacks()
    {
        var game = Play.Start(1);
        string screen = Play.Do(game, "wait 2.5", "click storeButton", "show");
        Assert.Equal("Add coins", Val(screen, "title"));
        Assert.Equal("1 000", Val(screen, "smallAmountTF"));
        Assert.Equal("500 000", Val(screen, "giantAmountTF"));
        Assert.Contains("smallPack off", Play.Buttons(screen));   // no video yet

        // After one more second the free small pack can be taken: 10 000 + 1 000 = 11 000.
        screen = Play.Do(game, "wait 1", "click smallPack", "wait 0.5");
        Assert.Equal("+1 000", Val(screen, "successTF"));
        Assert.Equal("11 000", Val(screen, "balanceTF"));

        // With AcceptPayments off the paid pack fails and the balance stays 11 000.
        screen = Play.Do(game, "wait 3", "click mediumPack", "wait 0.5");
        Assert.Equal("Purchase failed", Val(screen, "boughtFailed"));
        Assert.Equal("11 000", Val(screen, "balanceTF"));
        try
        {
            // AcceptPayments is a static switch; the finally turns it off again so later tests
            // still see purchases fail.
            UnityEngine.Purchasing.UnityPurchasing.AcceptPayments = true;
            screen = Play.Do(game, "wait 3", "click bigPack", "wait 1");
            Assert.Equal("+15 000", Val(screen, "successTF"));
            // 11 000 + 15 000 = 26 000.
            Assert.Equal("26 000", Val(screen, "balanceTF"));
        }
        finally { UnityEngine.Purchasing.UnityPurchasing.AcceptPayments = false; }

        screen = Play.Do(game, "click closeButton", "wait 0.5");
        Assert.Null(Val(screen, "title"));
        // Escape must close the shop without opening the exit dialog.
        screen = Play.Do(game, "click storeButton", "wait 0.5", "key escape", "wait 0.5");
        Assert.Null(Val(screen, "title"));
        Assert.Null(Val(screen, "descriptionTF"));
    }

    [Fact]
    public void Job13_Exit_EscapeAsksCancelClosesYesQuits()
    {
        var game = Play.Start(1);
        string screen = Play.Do(game, "wait 2.5", "key escape", "wait 0.5");
        Assert.Equal("EXIT", Val(screen, "titleTF"));
        Assert.Equal("YES", Val(screen, "redButtonTF"));
        Assert.Equal("CANCEL", Val(screen, "greenButtonTF"));
        screen = Play.Do(game, "click greenButton", "wait 0.5");
        Assert.Null(Val(screen, "titleTF"));
        // Cancel closes the dialog without quitting.
        Assert.False(game.Quit);

        // Open, close, then reopen 0.1 s later while the closing fade still runs; the dialog must
        // be back.
        screen = Play.Do(game, "key escape", "key escape", "wait 0.1", "key escape", "wait 0.5");
        Assert.Equal("EXIT", Val(screen, "titleTF"));           // asked again while the last one fades
        Play.Do(game, "click redButton");
        Assert.True(game.Quit);
    }

    [Fact]
    public void Job14_Sound_ButtonsSwitchKeptAcrossStartsNoEffectsWhenOff()
    {
        var game = Play.Start(1);
        // Both switches off; "show" returns the state after the two clicks.
        string screen = Play.Do(game, "wait 2.5", "click musicEnabledButton", "click soundEnabledButton", "show");
        Assert.Contains("musicDisabledButton on", Play.Buttons(screen));
        Assert.Contains("soundDisabledButton on", Play.Buttons(screen));

        // A relaunch with kept prefs must keep both switches off.
        game = Play.Start(1, keep: true);
        screen = Play.Do(game, "wait 2.5");
        Assert.Contains("musicDisabledButton on", Play.Buttons(screen));
        Assert.Contains("soundDisabledButton on", Play.Buttons(screen));
        Assert.Empty(Play.Sounds(screen));                         // no music
        screen = Play.Do(game, "click spinButton", "wait 3");
        // The spin is still charged, just silent.
        Assert.Equal("9 999", Val(screen, "balanceTF"));
        Assert.Empty(Play.Sounds(screen));                         // no tap, no reels

        // Sound and music back on, then a spin: the music and reel_spin must both be heard.
        screen = Play.Do(game, "click soundDisabledButton", "click musicDisabledButton", "click spinButton", "wait 3");
        Assert.Contains("musicEnabledButton on", Play.Buttons(screen));
        Assert.Contains("soundEnabledButton on", Play.Buttons(screen));
        Assert.Contains("music", Play.Sounds(screen));
        Assert.Contains("reel_spin", Play.Sounds(screen));
    }
}
