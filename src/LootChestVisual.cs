/*
 * Full-screen chest opening shown by GameManager.OnLootChestEvent. Activating it resets the rays
 * and the animator before SetLootChest stores the item. OpenChest plays the opening and passes the
 * item to the UI loot box, and CloseChest hides everything and tells the player controller to
 * finish its recap.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class LootChestVisual : MonoBehaviour
{
    
    [Header("Chest")]
    public Animator animator;
    public GodRay godray;

    public PlayerController playerController;

    private LootItem lootItem;
    private bool isNew;

    private float delayAutoOpening = 10f;

    /// <summary>
    /// Cleared by the first OpenChest call and set again in OnEnable, so the chest opens only once
    /// per showing.
    /// </summary>
    private bool canBeOpen = true;
    private void OnEnable()
    {
        godray.Reset();
        canBeOpen = true;
        animator.SetTrigger("Wait");
        SingletonMB<UIManager>.Instance.UiLootBox.ActivateButton();
    }
    
    public void SetLootChest(LootItemRef _ref)
    {
        lootItem = _ref.Item;
        isNew = _ref.New;
    }

    public void OpenChest()
    {
        if (!canBeOpen)
        {
            return;
        }
        canBeOpen = false;
        StopAllCoroutines();
        StartCoroutine(OpenChestProcess());
    }
    
    private IEnumerator OpenChestProcess()
    {
        // Waits one frame before triggering the opening.
        yield return null;
        animator.SetTrigger("Open");
        godray.Appear();

        // After 1 second the UI reveals the item, and 0.75 seconds later CloseButton is called on
        // it.
        yield return new WaitForSeconds(1f);
        SingletonMB<UIManager>.Instance.UiLootBox.OpenLootBox(lootItem, isNew);
        
        yield return new WaitForSeconds(0.75f);
        SingletonMB<UIManager>.Instance.UiLootBox.CloseButton();
    }
    
    
    public void CloseChest()
    {
        Disappear();
    }

    private void Disappear()
    {
        animator.SetTrigger("HideNow");
        SingletonMB<UIManager>.Instance.UiLootBox.HideNow();

        Reset();
    }

    private void Reset()
    {
        // Deactivating the object lets OnEnable reset the chest for its next showing.
        gameObject.SetActive(false);
        playerController.FinishRecapGameAfterChest();
    }
}
