/*
 * Tests for trinket tables, kill credit and bait matching. TrinketTable.TryCreateNative validates
 * a full set of rows. TryCreateCustom checks its rows against a native table, and ForPreset picks
 * or derives a table from the chosen preset. KillEligibility, KillGain and DeathCreditLedger
 * decide whether a kill is credited, how much it is worth and whether it was already counted.
 * BaitRule compares a rod's ammo type with the bait.
 */
using System.Collections.Generic;
using System.Linq;
using Mantle.Tackle;
using Mantle.Trinkets;
using Xunit;

namespace Mantle.Tests;

public class TrinketTests
{
    /// <summary>
    /// Builds one row per native id with threshold 50, duration 60, the given kill fraction and one
    /// effect valued at 20.
    /// </summary>
    private static List<TrinketRow> Rows(float killFraction = 0f, string effect = "m_healthUpFront")
        => TrinketTable.NativeIds.Select(id => new TrinketRow(id, 50f, 60f, killFraction,
            new Dictionary<string, float> { [effect] = 20f })).ToList();

    private static TrinketTable Native()
    {
        // The error text is passed as the assertion message, so a failure shows why the rows were
        // refused.
        Assert.True(TrinketTable.TryCreateNative(Rows(), out var native, out var error), error);
        return native;
    }

    [Fact]
    public void TablesAreCreatedAndPresetsChosen()
    {
        var native = Native();
        Assert.True(TrinketTable.TryCreateCustom(Rows(0.1f), native, out var custom, out _));
        Assert.Same(native, TrinketTable.ForPreset(TrinketPreset.Native, native, custom));
        Assert.Same(custom, TrinketTable.ForPreset(TrinketPreset.Custom, native, custom));
        // Conservative derives its table from the native one: kill fraction becomes 0.05 while
        // threshold 50 and effect value 20 are kept.
        Assert.True(TrinketTable.ForPreset(TrinketPreset.Conservative, native).TryGet("TrinketIronHealth", out var row));
        Assert.Equal((0.05f, 50f, 20f), (row.KillFraction, row.Threshold, row.Effects["m_healthUpFront"]));
        Assert.False(native.TryGet(null, out _));
        // Custom gives null when there is no native table, even if a custom table is supplied.
        Assert.Null(TrinketTable.ForPreset(TrinketPreset.Custom, null, custom));
    }

    [Fact]
    public void TablesRefuseBadRows()
    {
        var native = Native();
        void Refused(List<TrinketRow> rows, TrinketTable from, string error)
        {
            var made = from == null ? TrinketTable.TryCreateNative(rows, out var table, out var message)
                : TrinketTable.TryCreateCustom(rows, from, out table, out message);
            Assert.False(made);
            Assert.Null(table);
            Assert.Equal(error, message);
        }
        List<TrinketRow> With(TrinketRow row)
        {
            var rows = Rows();
            rows[0] = row;
            return rows;
        }
        Refused(With(new TrinketRow("TrinketBogus", 50f, 60f, 0f, null)), null, "Unknown native trinket prefab.");
        // Copying row 1 over row 0 repeats TrinketBronzeStamina, which is reported by name.
        Refused(With(Rows()[1]), null, "Duplicate trinket prefab: TrinketBronzeStamina");
        var id = TrinketTable.NativeIds[0];
        var bad = "Invalid threshold, duration or kill fraction: " + id;
        // These are refused in turn: threshold 201, duration 0, and a custom kill fraction of 0.2.
        // A fraction of 0.1 was accepted earlier.
        Refused(With(new TrinketRow(id, 201f, 60f, 0f, Rows()[0].Effects)), native, bad);
        Refused(With(new TrinketRow(id, 50f, 0f, 0f, Rows()[0].Effects)), native, bad);
        Refused(With(new TrinketRow(id, 50f, 60f, 0.2f, Rows()[0].Effects)), native, bad);
        // A native table refuses any non-zero kill fraction, here 0.05.
        Refused(Rows(0.05f), null, bad);
        Refused(Rows(effect: "m_staminaUpFront"), native, "Invalid or unknown effect field: " + id + "/m_staminaUpFront");
        // Adding a field the native row lacks, such as m_addArmor, is refused even when the values
        // are valid.
        Refused(With(new TrinketRow(id, 50f, 60f, 0f, new Dictionary<string, float> { ["m_healthUpFront"] = 1f, ["m_addArmor"] = 2f })),
            native, "Effect fields must match the native trinket: " + id);
        Refused(Rows().Skip(1).ToList(), null, "A trinket table must contain all 15 native prefabs.");
        Assert.False(TrinketTable.TryCreateCustom(Rows(), null, out _, out var error));
        Assert.Equal("Native trinket data is unavailable.", error);
    }

    [Fact]
    public void OnlyTheCreditedKillerOfAHostileCreatureIsEligible()
    {
        // The fifth flag set to true, or killer ids that differ (7 against 8), each makes the kill
        // ineligible.
        Assert.True(KillEligibility.IsEligible(true, true, true, false, false, true, 1f, 7, 7));
        Assert.False(KillEligibility.IsEligible(true, true, true, false, true, true, 1f, 7, 7));
        Assert.False(KillEligibility.IsEligible(true, true, true, false, false, true, 1f, 7, 8));
    }

    [Fact]
    public void KillGainScalesTheFractionAndRefusesBadInput()
    {
        // 0.05 × 200 × 1.5 gives 15.
        Assert.Equal(15f, KillGain.Calculate(0.05f, 200f, 1.5f), 3);
        // These all yield 0: a fraction of 0.11 (above 0.1), NaN, a zero base, an infinite
        // multiplier, and a product that overflows float.
        Assert.Equal(0f, KillGain.Calculate(0.11f, 200f, 1f));
        Assert.Equal(0f, KillGain.Calculate(float.NaN, 200f, 1f));
        Assert.Equal(0f, KillGain.Calculate(0.05f, 0f, 1f));
        Assert.Equal(0f, KillGain.Calculate(0.05f, 200f, float.PositiveInfinity));
        Assert.Equal(0f, KillGain.Calculate(0.1f, float.MaxValue, float.MaxValue));
    }

    [Fact]
    public void LedgerCreditsEachDeathOnce()
    {
        var ledger = new DeathCreditLedger();
        // Each death id is claimed once; a second killer for it is refused until Clear empties the
        // ledger.
        Assert.True(ledger.TryClaim("death-1", 7));
        Assert.False(ledger.TryClaim("death-1", 8));
        Assert.Equal(1, ledger.Count);
        ledger.Clear();
        Assert.True(ledger.TryClaim("death-1", 8));
    }

    [Fact]
    public void LedgerRefusesBadIdsKillerZeroAndAFullBook()
    {
        var ledger = new DeathCreditLedger(1);
        // A blank id, a 257-character id and killer 0 are refused without using the single place.
        // After death-1 fills it, death-2 is refused.
        Assert.False(ledger.TryClaim(" ", 7));
        Assert.False(ledger.TryClaim(new string('x', 257), 7));
        Assert.False(ledger.TryClaim("death-1", 0));
        Assert.True(ledger.TryClaim("death-1", 7));
        Assert.False(ledger.TryClaim("death-2", 7));
    }

    [Fact]
    public void BaitMatchesTheRodsAmmoType()
    {
        // Bait matches when its type equals the rod's ammo. With the flags reversed, a null ammo
        // type still matches, but an empty ammo type does not match a named bait.
        Assert.True(BaitRule.Matches(true, false, "bait_forest", "bait_forest"));
        Assert.False(BaitRule.Matches(true, false, "bait_ocean", "bait_forest"));
        Assert.True(BaitRule.Matches(false, true, "bait_ocean", null));
        Assert.False(BaitRule.Matches(true, false, "bait_ocean", ""));
    }
}
