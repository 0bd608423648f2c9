/*
 * Defines the built-in accessory catalog, turns accessory stats into display lines, and holds
 * recipe data. Every built-in catalog entry goes through one helper that marks it enabled and
 * built-in and attaches a recipe. AccessoryDescription reads an AccessoryStats and emits one
 * localization key with a formatted number for each nonzero stat.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Mantle.Accessories;

public static class AccessoryCatalog
{
	/// <summary>
	/// Crafting station ids used by the built-in recipes; each built-in entry names one of these
	/// three.
	/// </summary>
	private const string Workbench = "piece_workbench";
	private const string Forge = "forge";
	private const string GaldrTable = "piece_magetable";

	/// <summary>
	/// Arguments come in a different order from the AccessoryEntry constructor: stats come last
	/// here, and the recipe is assembled from station, level and cost.
	/// </summary>
	private static AccessoryEntry BuiltIn(string id, AccessorySlot slot, string name, string look,
		float weight, string station, int level, string cost, AccessoryStats stats)
		=> new(id, slot, stats, new AccessoryRecipe(station, level, cost), name, look, weight, true, true);

	/// <summary>
	/// Stat arguments are positional in AccessoryStats order (max health, max stamina, max eitr,
	/// regen %, speed %, attack stamina %, carry), so new(0f, 5f) is +5 max stamina and the Troll
	/// Hide Belt's seventh value is +40 carry. The last entry is constructed directly, so it has no
	/// recipe and is not built-in, which lets an override change its slot.
	/// </summary>
	public static IReadOnlyList<AccessoryEntry> All { get; } = new List<AccessoryEntry>
	{
		BuiltIn("Mantle_BoneBand", AccessorySlot.Ring, "Bone Band",
			"A band of polished bone, bound with a strip of leather.", 0.2f, Workbench, 1, "BoneFragments:6, LeatherScraps:2",
			new(0f, 5f)),
		BuiltIn("Mantle_CopperRing", AccessorySlot.Ring, "Copper Ring",
			"A plain copper ring set with a chip of amber.", 0.2f, Forge, 1, "Copper:3, Amber:1",
			new(10f, 0f, 0f, 0f, 0f, 0f, 0f)),
		BuiltIn("Mantle_IronRing", AccessorySlot.Ring, "Iron Ring",
			"A heavy iron ring, its inside smeared with blood.", 0.3f, Forge, 2, "Iron:3, Bloodbag:2",
			new(0f, 0f, 0f, 10f)),
		BuiltIn("Mantle_SilverRing", AccessorySlot.Ring, "Silver Ring",
			"A silver ring as cold as the glands it was cooled in.", 0.2f, Forge, 3, "Silver:3, FreezeGland:2",
			new(0f, 0f, moveSpeedPercent: 5f)),
		BuiltIn("Mantle_BlackMetalRing", AccessorySlot.Ring, "Black Metal Ring",
			"A black metal ring stitched through with needle wire.", 0.3f, Forge, 4,
			"BlackMetal:3, Needle:3", new(0f, 0f, 0f, 0f, 0f, -10f, 0f)),
		BuiltIn("Mantle_EitrRing", AccessorySlot.Ring, "Eitr Ring",
			"A silver ring that hums with refined eitr.", 0.2f, GaldrTable, 1, "Eitr:3, Silver:2",
			new(0f, 0f, 15f, 0f, 0f, 0f, 0f)),
		BuiltIn("Mantle_LeatherBelt", AccessorySlot.Belt, "Leather Belt",
			"A sturdy belt of deer hide and leather scraps.", 1f, Workbench, 1, "DeerHide:4, LeatherScraps:4",
			new(0f, 0f, 0f, 0f, 0f, 0f, carry: 25f)),
		BuiltIn("Mantle_TrollHideBelt", AccessorySlot.Belt, "Troll Hide Belt",
			"A thick troll hide belt with a bronze buckle.", 1.5f, Workbench, 2, "TrollHide:3, Bronze:1",
			new(0f, 0f, 0f, 0f, 0f, 0f, 40f)),
		BuiltIn("Mantle_LoxBelt", AccessorySlot.Belt, "Lox Belt",
			"A broad belt of lox pelt, reinforced with black metal.", 2f, Workbench, 3, "LoxPelt:3, BlackMetal:2",
			new(0f, 5f, carry: 60f)),
		new AccessoryEntry("BeltStrength", AccessorySlot.Belt, new(0f, 0f, 0f, 0f, 0f, 0f, 150f))
	};
}

public sealed class StatLine
{
	public StatLine(string key, string number)
	{
		Key = key;
		Number = number;
	}

	public string Key { get; }
	public string Number { get; }
}

public static class AccessoryDescription
{
	/// <summary>
	/// Lines come out in a fixed order, and zero stats are skipped, so an entry with no stats
	/// yields an empty list.
	/// </summary>
	public static IReadOnlyList<StatLine> Lines(AccessoryStats stats)
	{
		var lines = new List<StatLine>();
		Add(lines, "stat_max_health", stats.MaxHealth);
		Add(lines, "stat_max_stamina", stats.MaxStamina);
		Add(lines, "stat_max_eitr", stats.MaxEitr);
		Add(lines, "stat_carry", stats.Carry);
		Add(lines, "stat_stamina_regen", stats.StaminaRegenPercent);
		Add(lines, "stat_move_speed", stats.MoveSpeedPercent);
		// The sign picks the key and the number is shown unsigned: -10 gives
		// stat_attack_stamina_less with "10".
		Add(lines, stats.AttackStaminaPercent < 0f ? "stat_attack_stamina_less" : "stat_attack_stamina_more",
			stats.AttackStaminaPercent);
		return lines;
	}

	private static void Add(List<StatLine> lines, string key, float value)
	{
		if (value != 0f)
		{
			// "0.##" under the invariant culture drops trailing zeros and keeps at most two
			// decimals, so 25 shows "25" and 12.5 shows "12.5".
			lines.Add(new StatLine(key, Math.Abs(value).ToString("0.##", CultureInfo.InvariantCulture)));
		}
	}
}

public sealed class AccessoryRecipe
{
	public AccessoryRecipe(string station, int level, string cost)
	{
		Station = station;
		Level = level;
		Cost = cost;
	}

	public string Station { get; }
	public int Level { get; }
	public string Cost { get; }
}
