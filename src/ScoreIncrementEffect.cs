using UnityEngine;
using TMPro;

public class ScoreIncrementEffect : MonoBehaviour
{
    [SerializeField] private Color[] rarityColors;

    /// <summary>
    /// A rarity past the end of the colours takes the last one.
    /// </summary>
    public void RarityEffects(int rarity)
    {
        GetComponent<TextMeshPro>().color = rarityColors[Mathf.Min(rarity, rarityColors.Length - 1)];
    }
}
