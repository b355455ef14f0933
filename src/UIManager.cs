public class UIManager : SingletonMB<UIManager>
{
    public UiLootBox UiLootBox;

    public void ShowOfflineEarnings()
    {
        InfoView.Instance.SetDescription("Offline earnings: " + DataManager.Instance.GetOfflineEarnings());
        InfoView.Instance.SetActive(true);
    }
}
