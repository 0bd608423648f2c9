using System;
using System.Collections.Generic;
using Mantle.Accessories;

// Builds the registry as the mod does at start, with one line of config, then totals a worn ring and belt.
AccessoryRegistry.Load(AccessoryRegistry.Build(AccessoryCatalog.All,
    new[] { new AccessoryOverride { Id = "Mantle_CopperRing", MaxHealth = 15f } }));

var total = AccessoryRegistry.Current.Total(new[]
{
    new KeyValuePair<AccessorySlot, string>(AccessorySlot.Ring, "Mantle_CopperRing"),
    new KeyValuePair<AccessorySlot, string>(AccessorySlot.Belt, "Mantle_LoxBelt")
});
Console.WriteLine(total);
// Lines yields only the non-zero stats of the total, each as a key and a formatted number.
foreach (var line in AccessoryDescription.Lines(total))
{
    Console.WriteLine(line.Key + " " + line.Number);
}
