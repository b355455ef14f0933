using UnityEngine;

public class LootBox : ScriptableObject
{
    public LootItem[] Items;
}
