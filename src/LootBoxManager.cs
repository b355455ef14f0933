using System.Collections.Generic;
using UnityEngine;

public class LootBoxManager : SingletonMB<LootBoxManager>
{
    /// <summary>
    /// Each item is New unless the player had it before, and is then recorded as had, together
    /// with the time of this loot box, which saves them.
    /// </summary>
    public List<LootItemRef> GetLootBoxContent(LootBox box)
    {
        List<LootItemRef> content = new List<LootItemRef>();
        foreach (LootItem item in box.Items)
        {
            LootItemRef itemRef = ScriptableObject.CreateInstance<LootItemRef>();
            itemRef.Item = item;
            if (item)
            {
                itemRef.New = !PlayerPrefs.HasKey("LootItem_" + item.name);
                PlayerPrefs.SetInt("LootItem_" + item.name, 1);
            }
            content.Add(itemRef);
        }

        DataManager.Instance.SaveLootBoxTime();
        return content;
    }
}
