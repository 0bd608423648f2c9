/*
 * Credits each death id at most once, under a lock for concurrent callers. Blank ids, ids over 256
 * characters and a zero killer are refused. Once capacity is reached, every new claim fails until
 * Clear.
 */
using System;
using System.Collections.Generic;

namespace Mantle.Trinkets;

public sealed class DeathCreditLedger
{
    private readonly int capacity;
    private readonly HashSet<string> deaths = new(StringComparer.Ordinal);
    private readonly object gate = new();
    public DeathCreditLedger(int capacity = 1000000)
    {
        if (capacity <= 0) { throw new ArgumentOutOfRangeException(nameof(capacity)); }
        this.capacity = capacity;
    }
    public int Count { get { lock (gate) { return deaths.Count; } } }
    public bool TryClaim(string deathId, long killer)
    {
        if (string.IsNullOrWhiteSpace(deathId) || deathId.Length > 256 || killer == 0) { return false; }
        lock (gate) { return deaths.Count < capacity && deaths.Add(deathId); }
    }
    public void Clear() { lock (gate) { deaths.Clear(); } }
}
