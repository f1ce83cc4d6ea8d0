/*
 * Three body postures (stand, crouch, lay) stored in a single byte.
 */
namespace Obnerel.Gameplay
{
    public enum BodyPosition : byte
    {
        Stand,
        Crouch,
        Lay
    }
}
