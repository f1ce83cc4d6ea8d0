/*
 * Lets a damageable object expose its surface material and receive damage, reporting a parry
 * through an out flag.
 */
namespace Obnerel.Gameplay
{
    public enum DamageRecieverMaterial
    {
        None,
        Wood,
        Stone,
        Metal,
        Meat
    }

    public interface IDamageReciever
    {
        public DamageRecieverMaterial Material { get; }
        public bool AddDamage(float damage, bool canBlock, out bool parried);
    }
}
