/*
 * Unit tests for the accessory layer: the catalog of items, how config overrides are folded into a
 * registry, and how the stats of worn items are summed and turned into tooltip lines. Each
 * registry test calls Build on the catalog and then queries the result. AccessoryRegistry.Current
 * is static, so Load in one test changes the registry any other code reads afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Mantle.Accessories;
using Xunit;

namespace Mantle.Tests;

public class AccessoryTests
{
    private static KeyValuePair<AccessorySlot, string> Worn(AccessorySlot cell, string prefab) => new(cell, prefab);

    [Fact]
    public void CatalogListsNineCraftableItemsAndTheGamesBelt()
    {
        // Nine built-in entries carry a recipe; BeltStrength is in the catalog too but has no
        // recipe, so it is not counted here.
        Assert.Equal(9, AccessoryCatalog.All.Count(e => e.BuiltIn && e.Recipe != null));
        var copper = AccessoryCatalog.All.Single(e => e.Id == "Mantle_CopperRing");
        Assert.Equal(("forge", 1, "Copper:3, Amber:1"), (copper.Recipe.Station, copper.Recipe.Level, copper.Recipe.Cost));
        var strength = AccessoryCatalog.All.Single(e => e.Id == "BeltStrength");
        // BeltStrength has a Belt slot, 150 carry and a null recipe.
        Assert.Equal((AccessorySlot.Belt, 150f, null), (strength.Slot, strength.Stats.Carry, strength.Recipe));
    }

    [Fact]
    public void BuildAppliesOverridesByIdAndLoadMakesItCurrent()
    {
        // The first override's id has padding and different casing but still reaches
        // Mantle_CopperRing. ModRing is not in the catalog, so it is added as a new entry because
        // it names a slot.
        var registry = AccessoryRegistry.Build(AccessoryCatalog.All, new[]
        {
            new AccessoryOverride { Id = " mantle_copperring ", Slot = AccessorySlot.Belt, MaxHealth = 20f, Level = 3 },
            new AccessoryOverride { Id = "BeltStrength", Slot = AccessorySlot.Ring, Enabled = false },
            new AccessoryOverride { Id = "ModRing", Slot = AccessorySlot.Ring, MaxEitr = 4f }
        });
        var copper = registry.Find("Mantle_CopperRing");
        // The copper ring keeps its Ring slot even though the override asked for Belt. MaxHealth
        // and recipe level do change, and the station is kept from the catalog.
        Assert.Equal((AccessorySlot.Ring, 20f, 3, "forge"), (copper.Slot, copper.Stats.MaxHealth, copper.Recipe.Level, copper.Recipe.Station));
        var strength = registry.Find("BeltStrength");
        // Unlike the copper ring, BeltStrength does take the Ring slot from its override, and it
        // is disabled.
        Assert.Equal((AccessorySlot.Ring, false), (strength.Slot, strength.Enabled));
        // Find ignores case: "modring" finds the added entry, whose stats hold only the 4 eitr.
        Assert.Equal(new AccessoryStats(maxEitr: 4f), registry.Find("modring").Stats);
        AccessoryRegistry.Load(registry);
        Assert.Same(registry, AccessoryRegistry.Current);
    }

    [Fact]
    public void BuildWarnsForAnUnknownIdWithoutSlotAndSkipsBlankIds()
    {
        var warnings = new List<string>();
        var registry = AccessoryRegistry.Build(AccessoryCatalog.All, new[]
        {
            new AccessoryOverride { Id = "Stranger", MaxHealth = 5f },
            new AccessoryOverride { Id = "  ", Slot = AccessorySlot.Ring }
        }, warnings);
        // An unknown id with no slot produces exactly one warning. The blank id produces none.
        Assert.Equal("Stranger: not one of Mantle's items; add slot: ring or slot: belt to tag it", Assert.Single(warnings));
        // Neither of the two overrides adds an entry, so the count matches the catalog.
        Assert.Equal(AccessoryCatalog.All.Count, registry.All.Count);
    }

    [Fact]
    public void TotalSumsWhatIsWornPerCell()
    {
        var registry = AccessoryRegistry.Build(AccessoryCatalog.All, null);
        var total = registry.Total(new[] { Worn(AccessorySlot.Ring, "Mantle_BoneBand"), Worn(AccessorySlot.Belt, "Mantle_LoxBelt") });
        // The bone band gives 10 stamina and the Lox belt gives 60 carry; together they make one
        // summed value.
        Assert.Equal(new AccessoryStats(maxStamina: 10f, carry: 60f), total);
        Assert.Equal(AccessorySlot.Belt, registry.SlotOf("Mantle_LoxBelt"));
    }

    [Fact]
    public void DisabledUnknownOrWrongCellItemsAddNothing()
    {
        var registry = AccessoryRegistry.Build(AccessoryCatalog.All,
            new[] { new AccessoryOverride { Id = "Mantle_IronRing", Enabled = false } });
        // Each of these wears adds nothing: a disabled ring, an unknown prefab, a null prefab, and
        // a belt placed in the ring cell.
        var total = registry.Total(new[]
        {
            Worn(AccessorySlot.Ring, "Mantle_IronRing"), Worn(AccessorySlot.Ring, "Nothing"),
            Worn(AccessorySlot.Ring, null), Worn(AccessorySlot.Ring, "Mantle_LeatherBelt")
        });
        Assert.True(total.IsNone);
        // SlotOf gives null for a disabled item.
        Assert.Null(registry.SlotOf("Mantle_IronRing"));
    }

    [Fact]
    public void StatsAddAndApply()
    {
        // Percentages from both Plus operands add up, so attack stamina ends at -30%.
        var stats = new AccessoryStats(staminaRegenPercent: 10f, moveSpeedPercent: 5f, attackStaminaPercent: -10f)
            .Plus(new AccessoryStats(attackStaminaPercent: -20f));
        Assert.False(stats.IsNone);
        Assert.Equal(0.1f, stats.StaminaRegenAdd);
        // A 5% speed bonus on a base of 4 gives 0.2. Attack stamina at -30% of 20 gives -6.
        Assert.Equal(0.2f, stats.SpeedAdd(4f));
        Assert.Equal(-6f, stats.AttackStaminaAdd(20f));
        // With arguments 20 and 5, the applied result is -1 when the flag is false and 0 when it
        // is true.
        Assert.Equal(-1f, stats.AttackStaminaApplied(20f, 5f, false));
        Assert.Equal(0f, stats.AttackStaminaApplied(20f, 5f, true));
        // Equality compares every field, so a different attack percentage makes the values
        // unequal.
        Assert.NotEqual(stats, new AccessoryStats(staminaRegenPercent: 10f, moveSpeedPercent: 5f));
        Assert.Equal("hp 0, stamina 0, eitr 0, regen 10%, speed 5%, attack -30%, carry 0", stats.ToString());
    }

    [Fact]
    public void TooltipLinesNameEachNonZeroStat()
    {
        var lines = AccessoryDescription.Lines(new AccessoryStats(maxHealth: 12.5f, attackStaminaPercent: -10f));
        // Only non-zero stats produce lines. A negative attack percentage uses the "_less" key
        // with its magnitude, and 12.5 keeps its decimal.
        Assert.Equal(new[] { ("stat_max_health", "12.5"), ("stat_attack_stamina_less", "10") },
            lines.Select(l => (l.Key, l.Number)));
    }
}
