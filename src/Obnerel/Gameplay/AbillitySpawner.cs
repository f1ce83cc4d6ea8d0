/*
 * Ability with no members of its own; all behaviour comes from Abillity.
 */
using UnityEngine;

namespace Obnerel.Gameplay
{
    public class AbillitySpawner : Abillity
    {
    }
}
