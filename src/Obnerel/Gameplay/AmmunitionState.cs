/*
 * Ammunition equip states stored in one byte: two settled states and two transitions.
 */
namespace Obnerel.Gameplay
{
    public enum AmmunitionState : byte
    {
        Dequipped,
        Dequipping,
        Equipped,
        Equipping
    }
}
