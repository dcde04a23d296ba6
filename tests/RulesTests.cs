/*
 * Unit tests that drive ServerEmulator's static game logic and a few client helpers, and check the
 * results against values worked out by hand. Each test starts from cleared PlayerPrefs and a
 * freshly initialized emulator. Spin and risk outcomes are made repeatable by seeding
 * UnityEngine.Random before the call, and FindSpin searches seeds for a spin of the wanted shape.
 * Emulator and prefs state is shared across tests, so parallel test execution is disabled for the
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolleLor;
using UnityEngine;
using Xunit;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// The rules the game's jobs rest on: line evaluation, free spins, instant bonus, the charge of a
// spin, the risk game, bet and line limits, saved preferences and number formatting.
public class RulesTests
{
    // Reaches ServerEmulator's protected helpers.
    class Emu : ServerEmulator
    {
        /// <summary>
        /// Each wrapper forwards to the inherited protected static helper unchanged, so tests can
        /// call it without an emulator instance.
        /// </summary>
        public static LineWinVO Line(uint[] s) => GetLineWin(s);
        public static List<LineWinVO> Lines(uint[] grid, int lines, long bet) => GetLinesWins(grid, lines, bet);
        public static int FreeSpins(uint[] grid) => GetFreeSpinsAmount(grid);
        public static long[] Bonus(uint[] grid) => GetInstantBonusWins(grid);
    }

    /// <summary>
    /// Symbol codes the grids are built from; the line-win rows treat 9 as the wild.
    /// </summary>
    const uint Scatter = 10, Bonus = 11;

    /// <summary>
    /// xUnit creates a new instance for every test, so this constructor resets state before each
    /// one.
    /// </summary>
    public RulesTests() => Fresh();

    static void Fresh()
    {
        PlayerPrefs.DeleteAll();
        ServerEmulator.Initialize();
    }

    /// <summary>
    /// Splits on single spaces only; a doubled space would give an empty token, which uint.Parse
    /// rejects.
    /// </summary>
    static uint[] Parse(string s) => s.Split(' ').Select(uint.Parse).ToArray();

    // A 15-cell grid of symbol 0 whose first n cells hold the given symbol.
    static uint[] Grid(uint symbol, int n) => Enumerable.Range(0, 15).Select(i => i < n ? symbol : 0u).ToArray();

    // What a spin pays before any free-spin multiplier: line wins plus the first bonus prize × stake.
    static long RawWin(SpinVO r) =>
        r.wins.Sum(w => w.win) + (r.instantBonus.Length > 0 ? r.instantBonus[0] * r.lines * r.bet : 0);

    // The first seed (from fresh state) whose spin satisfies want.
    static SpinVO FindSpin(int lines, long bet, Func<SpinVO, bool> want, out int seed)
    {
        // State is reset on every attempt so a seed's outcome does not depend on earlier tries,
        // and the seed is returned so callers can replay the same spin; the search gives up after
        // 20000 seeds.
        for (seed = 0; seed < 20000; seed++)
        {
            Fresh();
            UnityEngine.Random.InitState(seed);
            SpinVO r = ServerEmulator.Spin(lines, bet);
            if (want(r)) return r;
        }
        throw new Xunit.Sdk.XunitException("no seed gives the wanted spin");
    }

    /// <summary>
    /// Each row gives the line as text, the expected win, symbol and count; symbol and count are
    /// compared only when the line pays.
    /// </summary>
    [Theory]
    [InlineData("0 9 0 0 1", 25, 0, 4)]     // a wild stands in for the symbol
    [InlineData("9 9 6 6 6", 300, 6, 5)]    // leading wilds take the first real symbol; full run pays more
    [InlineData("9 9 9 0 1", 50, 9, 3)]     // wild run pays more than the substituted run
    [InlineData("9 9 9 9 9", 5000, 9, 5)]   // five wilds pay as wilds
    [InlineData("10 9 9 0 1", 0, 0, 0)]     // a wild never matches a scatter
    [InlineData("9 9 10 10 10", 5, 9, 2)]   // leading wilds do not take a scatter
    [InlineData("0 0 0 0 0", 50, 0, 5)]     // paytable index TotalReels - count
    [InlineData("0 0 0 1 2", 10, 0, 3)]
    [InlineData("0 0 1 2 3", 0, 0, 0)]      // a short array pays nothing for two
    [InlineData("6 6 1 2 3", 2, 6, 2)]      // a four-long array pays for two
    public void LineWin_WildsScattersAndPaymentByCount(string line, long win, int symbol, int count)
    {
        LineWinVO w = Emu.Line(Parse(line));
        Assert.Equal(win, w.win);
        if (win > 0)
        {
            Assert.Equal((uint)symbol, w.symbol);
            Assert.Equal(count, w.count);
        }
    }

    [Fact]
    public void LinesWins_OnlyFirstLinesRoutes_ScaledByBet()
    {
        // An all-zero grid reads five 0s on every route, which the row "0 0 0 0 0" shows pays 50;
        // at bet 2 each route pays 100, and only routes 0 to 2 appear for 3 lines.
        List<LineWinVO> wins = Emu.Lines(Grid(0, 0), 3, 2);
        Assert.Equal(new[] { 0, 1, 2 }, wins.Select(w => w.line));
        Assert.All(wins, w => Assert.Equal(50 * 2, w.win));
    }

    [Theory]
    [InlineData(0, 0)]
    [InlineData(2, 0)]
    [InlineData(3, 10)]
    [InlineData(4, 15)]
    [InlineData(5, 20)]
    public void FreeSpins_ByScatterCount(int scatters, int spins)
    {
        // The scatters fill the first n cells: 0 to 2 scatters give no spins, and 3, 4 and 5 give
        // 10, 15 and 20.
        Assert.Equal(spins, Emu.FreeSpins(Grid(Scatter, scatters)));
    }

    [Fact]
    public void InstantBonus_NeedsThree_FirstPrizeTimesStakeIsPaid()
    {
        Assert.Empty(Emu.Bonus(Grid(Bonus, 2)));

        int[] ibWins = ServerEmulator.Login(string.Empty, string.Empty).automatConfig.ibWins;
        // Seeding makes the prize draws repeatable; three bonus symbols give three prizes, each
        // taken from the config's ibWins.
        UnityEngine.Random.InitState(7);
        long[] prizes = Emu.Bonus(Grid(Bonus, 3));
        Assert.Equal(3, prizes.Length);
        Assert.All(prizes, p => Assert.Contains((int)p, ibWins));

        // addFS must be 0 so that no free-spin multiplier applies; the paid bonus is the first
        // prize × 10 lines × 5 bet.
        SpinVO r = FindSpin(10, 5, s => s.instantBonus.Length > 0 && s.addFS == 0, out _);
        Assert.Equal(r.wins.Sum(w => w.win) + r.instantBonus[0] * 10 * 5, r.totalWin);
    }

    [Fact]
    public void Spin_ChargesLinesTimesBet_AndPaysTotalWin()
    {
        // The charge is 10 × 5 = 50, so the balance must be INITIAL_BALANCE − 50 + totalWin.
        SpinVO r = FindSpin(10, 5, s => s.totalWin > 0 && s.addFS == 0, out _);
        Assert.Equal(string.Empty, r.error);
        Assert.Equal(RawWin(r), r.totalWin);
        Assert.Equal(PlayerVO.INITIAL_BALANCE - 10 * 5 + r.totalWin, r.balance);
        Assert.Equal(r.balance, ServerEmulator.GetPlayerData().balance);
    }

    [Fact]
    public void Spin_RefusedForWantOfMoney_ExactBalanceAccepted()
    {
        long all = PlayerVO.INITIAL_BALANCE;
        // A bet of all/50 + 1 on 50 lines costs more than the whole balance, so the spin is
        // refused and the balance is unchanged.
        SpinVO refused = ServerEmulator.Spin(50, all / 50 + 1);
        Assert.Equal(ServerManager.ERROR_NOT_ENOUGH_MONEY, refused.error);
        Assert.Equal(all, refused.balance);
        Assert.Equal(all, ServerEmulator.GetPlayerData().balance);

        // The charge 50 × (all / 50) takes the whole balance when INITIAL_BALANCE is divisible by
        // 50, which leaves just totalWin afterwards.
        SpinVO accepted = ServerEmulator.Spin(50, all / 50);
        Assert.Equal(string.Empty, accepted.error);
        Assert.Equal(accepted.totalWin, accepted.balance);
    }

    [Fact]
    public void FreeSpins_ReplayWinningStake_Uncharged_Multiplied_EndWhenAllPlayed()
    {
        int multiplier = ServerEmulator.Login(string.Empty, string.Empty).automatConfig.fsMultiplier;
        SpinVO award = FindSpin(10, 2, s => s.addFS > 0, out _);
        // The awarding spin opens the round with totalFS equal to addFS and nothing played yet.
        Assert.Equal(award.addFS, award.totalFS);
        Assert.Equal(0, award.playedFS);

        long balance = award.balance, fsWin = 0;
        SpinVO r;
        int played = 0;
        do
        {
            r = ServerEmulator.Spin(1, 1);   // the client's own lines and bet are ignored
            played++;
            Assert.Equal(10, r.lines);
            Assert.Equal(2, r.bet);
            Assert.Equal(played, r.playedFS);
            // Free spins are not charged, so the balance grows by exactly multiplier × raw win,
            // and winFS sums these payouts.
            Assert.Equal(multiplier * RawWin(r), r.totalWin);
            Assert.Equal(balance + r.totalWin, r.balance);
            fsWin += r.totalWin;
            Assert.Equal(fsWin, r.winFS);
            balance = r.balance;
            // After the first free spin, Login reports the spins still owed as restoreFS.
            if (played == 1)
                Assert.Equal(r.totalFS - 1, ServerEmulator.Login(string.Empty, string.Empty).restoreFS);
        } while (r.playedFS < r.totalFS && played < 1000);
        Assert.Equal(r.totalFS, r.playedFS);

        // The round is over: the next spin uses and charges the client's stake.
        Assert.Equal(0, ServerEmulator.Login(string.Empty, string.Empty).restoreFS);
        SpinVO after = ServerEmulator.Spin(1, 1);
        Assert.Equal(1, after.lines);
        // Once the round is over, the client's own stake of 1 line × 1 bet is charged again.
        Assert.Equal(balance - 1 + after.totalWin, after.balance);
    }

    // Spins the winning seed from fresh state, then risks x2 with the first seed giving the outcome.
    static RiskVO RiskAfterWin(bool wantWin, out long stake, out long balance)
    {
        // One winning seed is found first, then replayed from fresh state on each try so stake and
        // balance stay the same while only the risk seed 1000 + k changes.
        FindSpin(10, 5, s => s.totalWin > 0, out int seed);
        for (int k = 0; k < 200; k++)
        {
            Fresh();
            UnityEngine.Random.InitState(seed);
            SpinVO s = ServerEmulator.Spin(10, 5);
            stake = s.totalWin;
            balance = s.balance;
            UnityEngine.Random.InitState(1000 + k);
            RiskVO r = ServerEmulator.Risk(ServerManager.RISK_X2);
            // A nonzero totalWin counts as a won gamble.
            if ((r.totalWin != 0) == wantWin) return r;
        }
        throw new Xunit.Sdk.XunitException("no seed gives the wanted risk outcome");
    }

    [Fact]
    public void RiskX2_WinDoublesStake_LossRemovesItAndCompletes()
    {
        RiskVO won = RiskAfterWin(true, out long stake, out long balance);
        Assert.Equal(2 * stake, won.totalWin);
        Assert.Equal(balance + stake, won.balance);
        Assert.Equal(1, won.round);
        Assert.False(won.complete);

        RiskVO lost = RiskAfterWin(false, out stake, out balance);
        Assert.Equal(0, lost.totalWin);
        Assert.Equal(balance - stake, lost.balance);
        Assert.True(lost.complete);
        Assert.Equal(lost.balance, ServerEmulator.GetPlayerData().balance);
    }

    [Theory]
    [InlineData(-3, 1)]
    [InlineData(0, 1)]
    [InlineData(20, 20)]
    [InlineData(50, 50)]
    [InlineData(51, 50)]
    public void Automat_SetLinesClampsToOneToTotalLines(int n, int applied)
    {
        // With 50 total lines, SetLines clamps -3 and 0 up to 1 and 51 down to 50, and it returns
        // the applied value.
        AutomatVO a = ServerEmulator.Login(string.Empty, string.Empty).automatConfig;
        Assert.Equal(50, a.TotalLines);
        Assert.Equal(applied, a.SetLines(n));
        Assert.Equal(applied, a.curLines);
    }

    [Fact]
    public void Automat_BetLimits()
    {
        AutomatVO a = ServerEmulator.Login(string.Empty, string.Empty).automatConfig;
        int last = a.bets.Length - 1;

        a.curBetIndex = 0;
        Assert.False(a.HasLessBet());
        Assert.True(a.HasMoreBet());

        // Index 4 is expected to sit between the limits, so the config must offer more than five
        // bets.
        a.curBetIndex = 4;
        Assert.True(a.HasLessBet());
        Assert.True(a.HasMoreBet());

        a.curBetIndex = last;
        Assert.True(a.HasLessBet());
        Assert.False(a.HasMoreBet());

        Assert.False(a.IsPossibleBetIndex(-1));
        Assert.True(a.IsPossibleBetIndex(0));
        Assert.True(a.IsPossibleBetIndex(last));
        Assert.False(a.IsPossibleBetIndex(last + 1));
    }

    static PreferencesManager NewPrefs()
    {
        Engine.Reset();
        return new GameObject("prefs").AddComponent<PreferencesManager>();
    }

    [Fact]
    public void Prefs_RiskHistoryRoundTrip()
    {
        PreferencesManager p = NewPrefs();
        // The lists start empty because the constructor wiped PlayerPrefs; saving an empty array
        // must read back empty rather than keep the earlier list.
        Assert.Empty(p.GetRiskHistory());
        p.SetRiskHistory(new[] { 3, 1, 2 });
        Assert.Equal(new[] { 3, 1, 2 }, p.GetRiskHistory());
        p.SetRiskHistory(new int[0]);
        Assert.Empty(p.GetRiskHistory());
    }

    [Fact]
    public void Prefs_ReelsSymbolsRoundTrip()
    {
        PreferencesManager p = NewPrefs();
        Assert.Empty(p.GetReelsSymbols());
        // The values include 9 and 11 to check that multi-digit symbol codes survive the round
        // trip.
        p.SetReelsSymbols(new uint[] { 0, 9, 11, 4 });
        Assert.Equal(new uint[] { 0, 9, 11, 4 }, p.GetReelsSymbols());
        p.SetReelsSymbols(new uint[0]);
        Assert.Empty(p.GetReelsSymbols());
    }

    /// <summary>
    /// Digits are grouped in threes from the right and joined by spaces, so 1234567 becomes "1 234
    /// 567"; the minus sign stays attached to the first group.
    /// </summary>
    [Theory]
    [InlineData(0, "0")]
    [InlineData(999, "999")]
    [InlineData(1000, "1 000")]
    [InlineData(1234567, "1 234 567")]
    [InlineData(-1234, "-1 234")]
    [InlineData(-123456, "-123 456")]   // no space between the sign and the first group
    public void Numbers_SplitBy3Digits(long value, string text)
    {
        Assert.Equal(text, Numbers.SplitNumberBy3Digits(value));
    }
}
