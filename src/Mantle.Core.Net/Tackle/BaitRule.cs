/*
 * Bait fits when its ammo type equals the rod's, or when non-equipable and the rod names none.
 */
namespace Mantle.Tackle;

public static class BaitRule
{
    public static bool Matches(bool equipableAmmo, bool nonEquipableAmmo, string ammoType, string rodAmmoType)
        => (equipableAmmo || nonEquipableAmmo) &&
           (string.IsNullOrEmpty(rodAmmoType) ? nonEquipableAmmo : ammoType == rodAmmoType);
}
