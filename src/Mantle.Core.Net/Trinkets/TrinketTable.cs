/*
 * Validates and holds per-trinket tuning for the 15 native trinket prefabs. A native table is
 * built first, with every kill fraction zero. A custom table is checked against it, so each row
 * keeps exactly the native effect fields. ForPreset picks the table in use and derives the
 * Conservative one from native. Tables and rows are read-only after construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Mantle.Trinkets;

public enum TrinketPreset { Native = 0, Conservative = 1, Custom = 2 }

public sealed class TrinketRow
{
    public TrinketRow(string prefabId, float threshold, float duration, float killFraction, IReadOnlyDictionary<string, float> effects)
    {
        PrefabId = prefabId;
        Threshold = threshold;
        Duration = duration;
        KillFraction = killFraction;
        // Effects are copied into a new ordinal dictionary, so later changes to the caller's
        // dictionary do not reach the row. Null effects give an empty map, which TryCreate
        // rejects.
        var copy = new Dictionary<string, float>(StringComparer.Ordinal);
        if (effects is not null)
        {
            foreach (var pair in effects) { copy.Add(pair.Key, pair.Value); }
        }
        Effects = new ReadOnlyDictionary<string, float>(copy);
    }
    public string PrefabId { get; }
    public float Threshold { get; }
    public float Duration { get; }
    public float KillFraction { get; }
    public IReadOnlyDictionary<string, float> Effects { get; }
    /// <summary>
    /// Builds a new row with the same effects; only the kill fraction differs.
    /// </summary>
    public TrinketRow WithKillFraction(float fraction) => new(PrefabId, Threshold, Duration, fraction, Effects);
}

public sealed class TrinketTable
{
    private TrinketTable(Dictionary<string, TrinketRow> rows)
    {
        Rows = new ReadOnlyDictionary<string, TrinketRow>(rows);
    }
    public static IReadOnlyList<string> NativeIds { get; } = Array.AsReadOnly(new[]
    {
        "TrinketBronzeHealth", "TrinketBronzeStamina", "TrinketChitinSwim",
        "TrinketIronHealth", "TrinketIronStamina", "TrinketSilverDamage",
        "TrinketSilverResist", "TrinketBlackDamageHealth", "TrinketBlackStamina",
        "TrinketCarapaceEitr", "TrinketScaleStaminaDamage", "TrinketFlametalEitr",
        "TrinketFlametalStaminaHealth", "TrinketBloodGoldHealth", "TrinketBloodGoldStamina"
    });
    private static readonly HashSet<string> nativeIds = new(NativeIds, StringComparer.Ordinal);
    public IReadOnlyDictionary<string, TrinketRow> Rows { get; }
    public bool TryGet(string prefabId, out TrinketRow row)
    {
        row = null;
        return prefabId is not null && Rows.TryGetValue(prefabId, out row);
    }
    public static bool TryCreateNative(IEnumerable<TrinketRow> rows, out TrinketTable table, out string error)
        => TryCreate(rows, null, out table, out error);
    public static bool TryCreateCustom(IEnumerable<TrinketRow> rows, TrinketTable native,
        out TrinketTable table, out string error)
    {
        if (native is null) { table = null; error = "Native trinket data is unavailable."; return false; }
        return TryCreate(rows, native, out table, out error);
    }
    /// <summary>
    /// A null native table gives null. Custom falls back to native when no custom table is given,
    /// and Native or any other value returns native. Conservative copies every native row with kill
    /// fraction 0.05.
    /// </summary>
    public static TrinketTable ForPreset(TrinketPreset preset, TrinketTable native, TrinketTable custom = null)
    {
        if (native is null) { return null; }
        if (preset == TrinketPreset.Custom) { return custom ?? native; }
        if (preset != TrinketPreset.Conservative) { return native; }
        var rows = new Dictionary<string, TrinketRow>(StringComparer.Ordinal);
        foreach (var pair in native.Rows) { rows.Add(pair.Key, pair.Value.WithKillFraction(0.05f)); }
        return new TrinketTable(rows);
    }

    /// <summary>
    /// Stops at the first bad row with its message. Each row needs a known native id, used once,
    /// with threshold 1–200, duration 0.1–300, kill fraction 0–0.1 (exactly 0 for a native table)
    /// and 1–24 effect fields, each valid by name and range.
    /// </summary>
    private static bool TryCreate(IEnumerable<TrinketRow> source, TrinketTable native,
        out TrinketTable table, out string error)
    {
        table = null;
        error = null;
        if (source is null) { error = "A complete trinket table is required."; return false; }
        var rows = new Dictionary<string, TrinketRow>(StringComparer.Ordinal);
        foreach (var row in source)
        {
            if (row is null || row.PrefabId is null || !nativeIds.Contains(row.PrefabId))
            { error = "Unknown native trinket prefab."; return false; }
            if (rows.ContainsKey(row.PrefabId)) { error = "Duplicate trinket prefab: " + row.PrefabId; return false; }
            if (!InRange(row.Threshold, 1f, 200f) ||
                !InRange(row.Duration, 0.1f, 300f) ||
                !InRange(row.KillFraction, 0f, 0.1f) ||
                native is null && row.KillFraction != 0f)
            { error = "Invalid threshold, duration or kill fraction: " + row.PrefabId; return false; }
            if (row.Effects.Count is 0 or > 24)
            { error = "Native effect fields are required: " + row.PrefabId; return false; }
            TrinketRow nativeRow = null;
            if (native is not null)
            {
                // An equal count plus every key being present in the native row means the field
                // sets are identical.
                if (!native.TryGet(row.PrefabId, out nativeRow) ||
                    nativeRow.Effects.Count != row.Effects.Count)
                { error = "Effect fields must match the native trinket: " + row.PrefabId; return false; }
            }
            foreach (var pair in row.Effects)
            {
                if (!ValidEffect(pair.Key, pair.Value) || nativeRow is not null && !nativeRow.Effects.ContainsKey(pair.Key))
                { error = "Invalid or unknown effect field: " + row.PrefabId + "/" + pair.Key; return false; }
            }
            rows.Add(row.PrefabId, row);
        }
        // Every id was checked against the native set and duplicates were refused, so an equal
        // count means all 15 are present.
        if (rows.Count != NativeIds.Count) { error = "A trinket table must contain all 15 native prefabs."; return false; }
        table = new TrinketTable(rows);
        return true;
    }
    private static bool InRange(float value, float minimum, float maximum)
        => KillGain.Finite(value) && value >= minimum && value <= maximum;
    /// <summary>
    /// Accepts only the listed field names, each within its own range; any other name fails.
    /// Stamina-use modifiers must lie between -1 and 0.
    /// </summary>
    private static bool ValidEffect(string field, float value) => field switch
    {
        "m_healthUpFront" or "m_staminaUpFront" or "m_eitrUpFront" => InRange(value, 0f, 200f),
        "m_skillLevelModifier" or "m_skillLevelModifier2" => InRange(value, 0f, 30f),
        "m_addArmor" => InRange(value, 0f, 40f),
        "m_eitrRegenMultiplier" or "m_healthRegenMultiplier" or "m_staminaRegenMultiplier" => InRange(value, 1f, 2f),
        "m_timedBlockBonus" => InRange(value, 0f, 1f),
        "m_swimStaminaUseModifier" or "m_runStaminaDrainModifier" or
            "m_blockStaminaUseModifier" or "m_attackStaminaUseModifier" => InRange(value, -1f, 0f),
        "m_speedModifier" or "m_swimSpeedModifier" => InRange(value, 0f, 0.5f),
        "m_percentigeDamageModifiers.m_blunt" or "m_percentigeDamageModifiers.m_slash" or
            "m_percentigeDamageModifiers.m_pierce" => InRange(value, 0f, 1f),
        "resistance.Blunt" or "resistance.Slash" or "resistance.Pierce" => ValidResistance(value),
        _ => false
    };
    /// <summary>
    /// Resistance must be a whole number from 0 to 8, so 2.5 is refused.
    /// </summary>
    private static bool ValidResistance(float value)
        => InRange(value, 0f, 8f) && value == (int)value;
}
