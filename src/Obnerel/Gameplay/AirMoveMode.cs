/*
 * Names three airborne movement modes: Normal, Multiplied and None.
 */
namespace Obnerel.Gameplay
{
    public enum AirMoveMode
    {
        Normal,
        Multiplied,
        None
    }
}
