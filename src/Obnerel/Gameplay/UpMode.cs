/*
 * Chooses whether up is taken from the world axis or the local axis.
 */
namespace Obnerel.Gameplay
{
    public enum UpMode
    {
        WorldUp,
        LocalUp
    }
}
