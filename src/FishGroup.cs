using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FishGroup
{
    public int minDepth;
    public int maxDepth;
    [SerializeField] private int numberOfFishes = 5;

    private GameObject fishPrefab;
    private int maxShinyFishes;
    private float shinyFishSpawnRate;

    public int Reward { get; private set; }
    public List<GameObject> Fishes { get; } = new List<GameObject>();
    public List<GameObject> ShinyFishes { get; } = new List<GameObject>();

    public void Initialize(GameObject fishPrefab, int reward, int minDepth, int maxDepth, int maxShinyFishes, float shinyFishSpawnRate)
    {
        this.fishPrefab = fishPrefab;
        Reward = reward;
        this.minDepth = minDepth;
        this.maxDepth = maxDepth;
        this.maxShinyFishes = maxShinyFishes;
        this.shinyFishSpawnRate = shinyFishSpawnRate;
    }

    public void SpawnFishes()
    {
        for (int i = 0; i < numberOfFishes; i++)
        {
            SpawnFish(minDepth, maxDepth);
        }
    }

    /// <summary>
    /// One more fish of this group, placed between the given depths, anywhere across the camera
    /// width.
    /// </summary>
    public void SpawnFish(int minDepth, int maxDepth)
    {
        float extentX = GameManager.Instance.CameraExtentX;
        Vector3 position = new Vector3(Random.Range(-extentX, extentX), Random.Range((float)maxDepth, minDepth), 0f);
        GameObject fish = Object.Instantiate(fishPrefab, position, Quaternion.identity);
        Fishes.Add(fish);

        if (ShinyFishes.Count < maxShinyFishes && Random.value < shinyFishSpawnRate)
        {
            ShinyFishes.Add(fish);
        }
    }

    public void ResetGroup()
    {
        foreach (GameObject fish in Fishes)
        {
            Object.Destroy(fish);
        }
        Fishes.Clear();
        ShinyFishes.Clear();
    }
}
