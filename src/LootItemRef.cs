using UnityEngine;

public class LootItemRef : ScriptableObject
{
    public LootItem Item;
    public bool New;
}
