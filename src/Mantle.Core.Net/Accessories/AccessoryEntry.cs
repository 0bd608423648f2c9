/*
 * Holds accessory entries, partial overrides and the stats they carry, and assembles them into a
 * registry the game queries. Build loads catalog entries by id, then applies each override in
 * order. A known id is rewritten through AccessoryEntry.With, an unknown id with a slot becomes a
 * new entry, and anything else produces a warning. The result is published through the static
 * Current, after which slot lookups and stat totals for equipped cells read it. AccessoryStats is
 * immutable, so every sum or override produces a new instance.
 */
using System;
using System.Collections.Generic;

namespace Mantle.Accessories;

public enum AccessorySlot
{
	Ring = 0,
	Belt = 1
}

public sealed class AccessoryEntry
{
	public AccessoryEntry(string id, AccessorySlot slot, AccessoryStats stats, AccessoryRecipe recipe = null,
		string name = null, string look = null, float weight = 0f, bool enabled = true,
		bool builtIn = false)
	{
		Id = id;
		Slot = slot;
		// Null stats become None, so Stats is never null.
		Stats = stats ?? AccessoryStats.None;
		Recipe = recipe;
		Name = name;
		Look = look;
		Weight = weight;
		Enabled = enabled;
		BuiltIn = builtIn;
	}

	public string Id { get; }
	public AccessorySlot Slot { get; }
	public AccessoryStats Stats { get; }
	public AccessoryRecipe Recipe { get; }
	public string Name { get; }
	public string Look { get; }
	public float Weight { get; }
	public bool Enabled { get; }
	public bool BuiltIn { get; }

	/// <summary>
	/// Returns a new entry and leaves this one unchanged. Built-in entries keep their slot, but
	/// station, level and cost can each be replaced, with any unset part taken from the current
	/// recipe. Other entries keep their recipe and may change slot. Name, look and weight always
	/// carry over.
	/// </summary>
	public AccessoryEntry With(AccessoryOverride change)
	{
		var recipe = Recipe;
		if (BuiltIn && (change.Station != null || change.Level != null || change.Cost != null))
		{
			recipe = new AccessoryRecipe(change.Station ?? Recipe.Station, change.Level ?? Recipe.Level,
				change.Cost ?? Recipe.Cost);
		}
		return new AccessoryEntry(Id, BuiltIn ? Slot : (change.Slot ?? Slot), change.ApplyTo(Stats), recipe,
			Name, Look, Weight, change.Enabled ?? Enabled, BuiltIn);
	}
}

public sealed class AccessoryOverride
{
	public string Id { get; set; }
	public AccessorySlot? Slot { get; set; }
	public bool? Enabled { get; set; }
	public string Station { get; set; }
	public int? Level { get; set; }
	public string Cost { get; set; }
	public float? MaxHealth { get; set; }
	public float? MaxStamina { get; set; }
	public float? MaxEitr { get; set; }
	public float? StaminaRegenPercent { get; set; }
	public float? MoveSpeedPercent { get; set; }
	public float? AttackStaminaPercent { get; set; }
	public float? Carry { get; set; }

	/// <summary>
	/// Each set field replaces the stat rather than adding to it: MaxHealth = 5 on a ring with 10
	/// health gives 5. Unset fields keep the old value.
	/// </summary>
	public AccessoryStats ApplyTo(AccessoryStats stats)
	{
		return new AccessoryStats(MaxHealth ?? stats.MaxHealth, MaxStamina ?? stats.MaxStamina,
			MaxEitr ?? stats.MaxEitr, StaminaRegenPercent ?? stats.StaminaRegenPercent,
			MoveSpeedPercent ?? stats.MoveSpeedPercent, AttackStaminaPercent ?? stats.AttackStaminaPercent,
			Carry ?? stats.Carry);
	}
}

public sealed class AccessoryRegistry
{
	/// <summary>
	/// Keys compare ordinally and ignore case, so "mantle_ironring" finds Mantle_IronRing.
	/// </summary>
	private readonly Dictionary<string, AccessoryEntry> entries = new(StringComparer.OrdinalIgnoreCase);

	public IReadOnlyCollection<AccessoryEntry> All => entries.Values;

	public static AccessoryRegistry Build(IEnumerable<AccessoryEntry> builtIn, IEnumerable<AccessoryOverride> overrides,
		ICollection<string> warnings = null)
	{
		var registry = new AccessoryRegistry();
		foreach (var entry in builtIn)
		{
			// If the catalog repeats an id, the later entry overwrites the earlier one.
			registry.entries[entry.Id] = entry;
		}
		foreach (var change in overrides ?? Array.Empty<AccessoryOverride>())
		{
			if (string.IsNullOrWhiteSpace(change.Id))
			{
				continue;
			}
			var id = change.Id.Trim();
			if (registry.entries.TryGetValue(id, out var existing))
			{
				// Writing under existing.Id keeps the entry's own spelling. A second override for
				// the same id stacks on the result of the first, because it reads the updated
				// entry.
				registry.entries[existing.Id] = existing.With(change);
			}
			else if (change.Slot != null)
			{
				// A new entry has no recipe, name or look. It starts from zero stats, so only the
				// override's fields count, and it is enabled unless the override says otherwise.
				registry.entries[id] = new AccessoryEntry(id, change.Slot.Value, change.ApplyTo(AccessoryStats.None),
					enabled: change.Enabled ?? true);
			}
			else
			{
				warnings?.Add(id + ": not one of Mantle's items; add slot: ring or slot: belt to tag it");
			}
		}
		return registry;
	}

	/// <summary>
	/// Shared registry that starts empty until Load. Load(null) resets it to an empty registry
	/// instead of null.
	/// </summary>
	public static AccessoryRegistry Current { get; private set; } = new AccessoryRegistry();

	public static void Load(AccessoryRegistry registry) => Current = registry ?? new AccessoryRegistry();

	public AccessoryEntry Find(string prefab)
		=> prefab != null && entries.TryGetValue(prefab, out var entry) ? entry : null;

	public AccessorySlot? SlotOf(string prefab)
	{
		var entry = Find(prefab);
		// Disabled entries report no slot, the same as unknown prefabs.
		return entry == null || !entry.Enabled ? null : entry.Slot;
	}

	/// <summary>
	/// Sums the stats of each (cell, prefab) pair through Add; empty input gives None.
	/// </summary>
	public AccessoryStats Total(IEnumerable<KeyValuePair<AccessorySlot, string>> inCells)
	{
		var total = AccessoryStats.None;
		foreach (var item in inCells)
		{
			total = Add(total, item.Key, item.Value);
		}
		return total;
	}

	public AccessoryStats Add(AccessoryStats total, AccessorySlot cell, string prefab)
	{
		var entry = Find(prefab);
		// An item counts only if it is enabled and its slot matches the cell it sits in, so a belt
		// in a ring cell adds nothing.
		return entry == null || !entry.Enabled || entry.Slot != cell ? total : total.Plus(entry.Stats);
	}
}

public sealed class AccessoryStats
{
	public static readonly AccessoryStats None = new(0f, 0f, 0f, 0f, 0f);

	public AccessoryStats(float maxHealth = 0f, float maxStamina = 0f, float maxEitr = 0f,
		float staminaRegenPercent = 0f, float moveSpeedPercent = 0f, float attackStaminaPercent = 0f,
		float carry = 0f)
	{
		MaxHealth = maxHealth;
		MaxStamina = maxStamina;
		MaxEitr = maxEitr;
		StaminaRegenPercent = staminaRegenPercent;
		MoveSpeedPercent = moveSpeedPercent;
		AttackStaminaPercent = attackStaminaPercent;
		Carry = carry;
	}

	public float MaxHealth { get; }
	public float MaxStamina { get; }
	public float MaxEitr { get; }
	public float StaminaRegenPercent { get; }
	public float MoveSpeedPercent { get; }
	public float AttackStaminaPercent { get; }
	public float Carry { get; }
	public bool IsNone => MaxHealth == 0f && MaxStamina == 0f && MaxEitr == 0f && StaminaRegenPercent == 0f && MoveSpeedPercent == 0f && AttackStaminaPercent == 0f && Carry == 0f;

	/// <summary>
	/// Percent becomes a fraction: 10% gives 0.1. SpeedAdd with base 5 and 5% gives 0.25.
	/// </summary>
	public float StaminaRegenAdd => StaminaRegenPercent / 100f;
	public float SpeedAdd(float baseSpeed) => baseSpeed * MoveSpeedPercent / 100f;
	public float AttackStaminaAdd(float baseUse) => baseUse * AttackStaminaPercent / 100f;

	/// <summary>
	/// Adds the percentage of baseUse to current. Base 20 at -10% with current 20 gives 18; minZero
	/// clamps a negative result to 0.
	/// </summary>
	public float AttackStaminaApplied(float baseUse, float current, bool minZero)
	{
		var added = current + AttackStaminaAdd(baseUse);
		return minZero && added < 0f ? 0f : added;
	}

	public AccessoryStats Plus(AccessoryStats other)
		=> new(MaxHealth + other.MaxHealth, MaxStamina + other.MaxStamina, MaxEitr + other.MaxEitr,
			StaminaRegenPercent + other.StaminaRegenPercent, MoveSpeedPercent + other.MoveSpeedPercent,
			AttackStaminaPercent + other.AttackStaminaPercent, Carry + other.Carry);

	public override bool Equals(object obj)
		=> obj is AccessoryStats other && MaxHealth == other.MaxHealth && MaxStamina == other.MaxStamina &&
			MaxEitr == other.MaxEitr && StaminaRegenPercent == other.StaminaRegenPercent &&
			MoveSpeedPercent == other.MoveSpeedPercent && AttackStaminaPercent == other.AttackStaminaPercent &&
			Carry == other.Carry;

	/// <summary>
	/// Hashes four of the seven fields. Equal objects still hash alike, because Equals compares all
	/// seven.
	/// </summary>
	public override int GetHashCode()
		=> MaxHealth.GetHashCode() ^ MaxStamina.GetHashCode() * 31 ^ Carry.GetHashCode() * 17 ^
			MaxEitr.GetHashCode() * 13;

	/// <summary>
	/// string.Format without a culture formats numbers in the current culture.
	/// </summary>
	public override string ToString()
		=> string.Format(
			"hp {0}, stamina {1}, eitr {2}, regen {3}%, speed {4}%, attack {5}%, carry {6}",
			MaxHealth, MaxStamina, MaxEitr, StaminaRegenPercent, MoveSpeedPercent, AttackStaminaPercent, Carry);
}
