/*
 * A kill earns trinket gain only when the server validated it and it is credited to the recipient.
 * The target must be hostile, untamed and not a player, with a positive finite multiplier.
 */
namespace Mantle.Trinkets;

public static class KillEligibility
{
    public static bool IsEligible(
        bool serverValidated, bool unambiguousAttribution, bool hasNativeTrinket,
        bool isPlayer, bool isTamed, bool isHostile, float targetMultiplier,
        long creditedKiller, long recipient)
        => serverValidated && unambiguousAttribution && hasNativeTrinket &&
           !isPlayer && !isTamed && isHostile &&
           KillGain.Finite(targetMultiplier) && targetMultiplier > 0f &&
           creditedKiller != 0 && creditedKiller == recipient;
}
