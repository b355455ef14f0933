using UnityEngine;

/// <summary>
/// An item a loot box can hold. Its name is what is shown.
/// </summary>
public class LootItem : ScriptableObject
{
}
