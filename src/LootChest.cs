/*
 * A loot chest in the water. GameManager instantiates it, and the player's hook attaches it with a
 * hinge joint. It is then flown to the boat by a tween and plays an expansion animation. Finally
 * it hands its next item to GameManager, which shows LootChestVisual, and destroys itself. Items
 * are fetched lazily from LootBoxManager for the assigned box and handed out one per NextItem
 * read, sorted so that real and new items come first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LootChest : MonoBehaviour
{
    
    public LootBox Box;
    public ScoreIncrementEffect ScoreIncrementPrefab;
    
    public SpriteRenderer Bottom;
    public SpriteRenderer Top;

    public GameObject ShinyEffect;
    public GameObject pivotPoint;
    
    /// <summary>
    /// Filled on the first NextItem read, not when the chest is created.
    /// </summary>
    private List<LootItemRef> content = new List<LootItemRef>();
    /// <summary>
    /// Index of the next item to hand out.
    /// </summary>
    private int currentItem;

    private Rigidbody2D RB;
    private Animator anim;
    private HingeJoint2D joint;
    private Collider2D myCollider;

    /// <summary>
    /// Orders non-null refs before null ones, then refs that have an item before refs that don't,
    /// then new items before old ones. Any other pair compares as equal, and List.Sort is not
    /// stable, so equal items may swap places.
    /// </summary>
    private class LootComparer : IComparer<LootItemRef>
    {
        public int Compare(LootItemRef a, LootItemRef b)
        {
            if (!a && !b)
            {
                return 0;
            }
            if (a && !b)
            {
                return -1;
            }
            if (!a && b)
            {
                return 1;
            }
            if (!a.Item && !b.Item)
            {
                return 0;
            }
            if (a.Item && !b.Item)
            {
                return -1;
            }
            if (!a.Item && b.Item)
            {
                return 1;
            }
            if (a.New == b.New)
            {
                return 0;
            }
            if (a.New && !b.New)
            {
                return -1;
            }
            return 1;
        }
    }
    
    public LootItemRef NextItem
    {
        get
        {
            if ( !Box )
            {
                return null;
            }

            // If the box yields no items, the list stays empty and every read fetches again.
            if ( null == content )
            {
                content = new List<LootItemRef>();
                content.AddRange(LootBoxManager.Instance.GetLootBoxContent(Box));
                content.Sort(new LootComparer());
            }
            else if ( content.Count == 0 )
            {
                content.AddRange(LootBoxManager.Instance.GetLootBoxContent(Box));
                content.Sort(new LootComparer());
            }

            // Once every item has been handed out, this returns null without fetching again.
            if ( currentItem >= content.Count )
            {
                return null;
            }

            // Advances first, then returns the item at the old index: with currentItem at 0, the
            // first call returns content[0].
            currentItem++;
            return content[currentItem-1];
        }
    }
    
    private void Start()
    {
        anim = GetComponent<Animator>();
        RB = GetComponent<Rigidbody2D>();
        joint = GetComponent<HingeJoint2D>();
        myCollider = GetComponent<Collider2D>();
    }

    public void Hook(Vector3 playerPosition, Rigidbody2D playerRigidbodyValue) 
    {
        SpawnScore();
        
        if (anim)
        {
            ShinyEffect.SetActive(false);
            anim.enabled = false;
        }
        
        // The chest is drawn far behind other sprites, with the bottom one order below the lid, so
        // its parts stay layered while it hangs from the hook.
        Top.sortingOrder = -1000;
        Bottom.sortingOrder = Top.sortingOrder - 1;
        transform.position = playerPosition;

        // Gravity together with the hinge joint lets the chest dangle from the player's rigidbody.
        RB.gravityScale = 1f;
        joint.connectedBody = playerRigidbodyValue;
        joint.enabled = true;
    }

    public void MoveToBoat(Transform boatPos, Transform highPos)
    {
        // Physics and collisions are turned off so that only the tween moves the chest.
        RB.simulated = false;
        joint.enabled = false;
        myCollider.enabled = false;
        Bottom.sortingLayerName = "Player";
        Top.sortingLayerName = "Player";
        Bottom.sortingOrder = -2;
        Top.sortingOrder = -1;
        anim.enabled = false;
        transform.rotation = Quaternion.identity;
        Vector3 pos = new Vector3(highPos.position.x, highPos.position.y + 1f, highPos.position.z);
        // The path passes through a point one unit above highPos and reaches the boat in 1.8
        // seconds; the chest is parented to the boat only when the tween completes.
        transform.DOPath(new[] {pos, boatPos.position}, 1.8f, PathType.CatmullRom, PathMode.Sidescroller2D).SetEase(Ease.OutBack).OnComplete(() => transform.SetParent(boatPos));
        // Spins the first child two full turns in 0.6 seconds.
        transform.GetChild(0).DOLocalRotate(new Vector3(0, 0, 720), 0.6f, RotateMode.FastBeyond360);
    }

    public void SpawnScore()
    {
        RectTransform _score = Instantiate(ScoreIncrementPrefab).GetComponent<RectTransform>();
        // The chest's world position is used as the popup's anchored position.
        _score.anchoredPosition = transform.position;
        _score.GetComponent<ScoreIncrementEffect>().RarityEffects(5);
        _score.GetComponent<TMPro.TextMeshPro>().text = "Mystery\nChest!";
    }

    public void StartExpansion()
    {
        // Unparented so the expansion no longer moves with the boat.
        transform.parent = null;
        
        Top.sortingOrder = 500;
        Bottom.sortingOrder = Top.sortingOrder - 1;
            
        anim.enabled = true;
        anim.SetTrigger("Expend");

    }
    public void Replaced()
    {
        pivotPoint.SetActive(false);
        try {
            // Destroying the chest right after this call makes GameManager's chest reference test
            // false, so it can spawn a new chest.
            GameManager.Instance.OnLootChestEvent(NextItem);
        }
        catch (ArgumentOutOfRangeException e) {
            Console.WriteLine(e);
            throw;
        }

        Destroy(gameObject);
    }
}
