using UnityEngine;
using TMPro;

public class UiLootBox : MonoBehaviour
{
    [SerializeField] private GameObject openButton;
    [SerializeField] private TextMeshProUGUI itemName;
    [SerializeField] private GameObject newLabel;
    [SerializeField] private GameObject closeButton;

    public void ActivateButton()
    {
        openButton.SetActive(true);
    }

    public void OpenLootBox(LootItem item, bool isNew)
    {
        openButton.SetActive(false);
        itemName.text = item.name;
        itemName.gameObject.SetActive(true);
        newLabel.SetActive(isNew);
    }

    public void CloseButton()
    {
        closeButton.SetActive(true);
    }

    public void HideNow()
    {
        itemName.gameObject.SetActive(false);
        newLabel.SetActive(false);
        closeButton.SetActive(false);
    }
}
