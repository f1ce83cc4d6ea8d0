/*
 * Describes an item by name, description, sprite icon and integer id.
 */
using UnityEngine;

public interface IItem
{
    string Name { get; }
    string Description { get; }
    Sprite Icon { get; }
    int Id { get; }
}
