/*
 * Runs the fishing scene. On Awake it picks the fishing area, copies that area's tuning into its
 * own fields, lays out fish groups in overlapping depth bands and spawns them along with extra
 * rare fish. Each time the player controller reports a catch, the groups are reset and the first
 * three respawn, and Update adds each next group as the player sinks. Under A/B tests it spawns
 * loot chests and cycles day phases. It checks offline earnings on start and on resume, and raises
 * events when play starts or ends and when the daytime changes.
 */
using UnityEngine;
using Dalmevan;

public class GameManager : MonoBehaviour // Main script for the game, that calls other scripts
{
    // Area
    [Header("Values")]
    [SerializeField] private FishGroup[] fishGroupArray;

    // Fish
    [Header("Values - Fish Group")]
    [SerializeField] private int fishGroupBaseReward;
    [SerializeField] private int fishGroupIncrementReward;
    [SerializeField] private int fishGroupMinDepth;
    [SerializeField] private int fishGroupIncrementDepth;
    [SerializeField] private int maxRareFishesPerGroup;
    [SerializeField, Range(0f, 1f)] private float rareFishSpawnRate;
    /// <summary>
    /// Inclusive range for how many groups further down the array the group that receives each rare
    /// fish lies; the index is clamped to the last group.
    /// </summary>
    [SerializeField] private Vector2Int rareFishDistance = new Vector2Int(2,4);

    [SerializeField] private int maxShinyFishesPerGroup = 1;
    [SerializeField, Range(0f, 1f)] private float shinyFishSpawnRate = 0.01f;

    // Chest
    [Header("Values - Chests")]
    public float ChestSpawnCooldown = 60f;
    [Range(0f, 1f)]
    public float ChestChanceToSpawn = 0.01f;
    public float ChestOffsetFromDivingDepth = 10f;
    /// <summary>
    /// Upper limit on chest height: SpawnChest takes the lower of hookDepth + offset and this
    /// value, so a chest never sits above it.
    /// </summary>
    public float ChestMinSpawningDepth = -50f;
    /// <summary>
    /// Set only in Start from the "Loot" A/B test, so SpawnChest does nothing before Start has run.
    /// </summary>
    public bool UseChests { get; private set; }
    /// <summary>
    /// Unity's boolean check on this reference turns false once the chest is destroyed, which lets
    /// SpawnChest create a new one.
    /// </summary>
    private LootChest chestSpawned;

    [Header("Day Night Cycle")]
    public int DayPhases = 4;
    public bool UseDayNightCycle { get; private set; }


    public int StartRiseDepth => fishGroupMinDepth + 1;
    public int MinDepth => fishGroupMinDepth;
    /// <summary>
    /// Example: MinDepth -10, an increment of 20 and 6 groups give -10 - 120 / 2 = -70.
    /// </summary>
    public int MaxDepth => fishGroupMinDepth - (fishGroupIncrementDepth * fishGroupArray.Length / 2);

    /// <summary>
    /// Half the camera's visible width in world units, measured once in Initialize.
    /// </summary>
    public float CameraExtentX { get; private set; }
    /// <summary>
    /// x holds the bottom and y the top of the camera view in world space; it is recalculated every
    /// Update because the camera moves.
    /// </summary>
    public Vector2 CameraExtentY { get; private set; }

    public FishingArea[] Areas;
    public FishingArea CurrentArea { get; private set; }
    
    [Header("Objects")]
    [SerializeField] private GameObject fishPrefab;
    [SerializeField] private DataManager dataManager;
    [SerializeField] private LootChest chestPrefab;

    public bool IsPlaying { get; private set; }
    public event System.Action GameStarted;
    public event System.Action GameEnded;
    public event System.Action ChangedDaytime;


    /// <summary>
    /// Index of the day phase, from 0 to DayPhases - 1.
    /// </summary>
    public int CurrentDayTime { get; private set; }
    
    private PlayerController playerController;
    private int previousFishGroupMinDepth;
    /// <summary>
    /// Index of the next fish group to spawn. The group three places behind it is the one whose
    /// bottom the player must pass to trigger the next spawn.
    /// </summary>
    private int latestSpawnedFishes;
    /// <summary>
    /// UTC time of the last phase change made while the cycle is on; otherwise it keeps its
    /// default.
    /// </summary>
    private System.DateTime lastDayChange;

    public static GameManager Instance;

    private UIManager menu;

    [Header("Debug")]
    public bool NoAds;
    public bool CMVersion;
    public bool ForceChestSpawn;
    public FishingArea TestArea;

    [Header("LootChestVisual")]
    public LootChestVisual lootChestVisual;
    
    protected void Awake() {

        if (null == Instance)
        {
            // Only the first instance registers itself, but Initialize runs for every instance.
            // NoAdVersion is static, so every script that reads it sees the same value.
            Instance = this; NoAdVersion = NoAds || CMVersion;
        }

        Initialize();
    }

    private void Initialize()
    {
        mUtility.SetFrameRate();
        
        playerController = FindObjectOfType<PlayerController>();
        previousFishGroupMinDepth = 0;
        CameraExtentX = mUtility.GetCameraBounds().extents.x;
        CameraExtentY = new Vector2(mUtility.GetCameraBounds().min.y, mUtility.GetCameraBounds().max.y);
        menu = FindObjectOfType<UIManager>();

        if (CMVersion)
        {
            // Cheats are switched on before CreateInstance runs.
            dataManager.CheatsOn = true;
        }

        dataManager.CreateInstance();

        // Must come before InitializeFishGroups, because it replaces the group array and the
        // reward and depth values the groups are built from.
        InitializeArea();
        InitializeFishGroups();

        // Every group has already spawned, so Update spawns nothing more until a catch resets this
        // count.
        latestSpawnedFishes = fishGroupArray.Length;

        CheckOfflineEarnings();
    }

    private void InitializeArea()
    {
        // A TestArea overrides Areas. With neither, the method returns early and the inspector
        // values stay in use.
        if (TestArea == null)
        {
            if (Areas != null)
            {
                if (Areas.Length > 0)
                {
                    CurrentArea = Areas[0];
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            CurrentArea = TestArea;
        }

        // fishGroupMinDepth is not copied, so the inspector value stays the top of the first band.
        fishGroupArray = CurrentArea.FishGroupArray;
        fishGroupBaseReward = CurrentArea.FishGroupBaseReward;
        fishGroupIncrementReward = CurrentArea.FishGroupIncrementReward;
        fishGroupIncrementDepth = CurrentArea.FishGroupIncrementDepth;
        maxRareFishesPerGroup = CurrentArea.MaxRareFishesPerGroup;
        rareFishSpawnRate = CurrentArea.RareFishSpawnRate;
        maxShinyFishesPerGroup = CurrentArea.MaxShinyFishesPerGroup;
        shinyFishSpawnRate = CurrentArea.ShinyFishSpawnRate;

    }

    private void InitializeFishGroups()
    {
        for (int i = 0; i < fishGroupArray.Length; i++)
        {
            FishGroup fishGroup = fishGroupArray[i];

            // Example: a base of 10 and an increment of 5 give rewards of 10, 15 and 20.
            int reward = fishGroupBaseReward + (fishGroupIncrementReward * i);
            // Each band starts half an increment below the previous start and is one increment
            // deep, so neighbouring bands overlap by half. Example: a min depth of -10 and an
            // increment of 20 give -10 to -30, -20 to -40 and -30 to -50. An odd increment is
            // halved with integer division.
            int minDepth = (i == 0) ? fishGroupMinDepth : previousFishGroupMinDepth - fishGroupIncrementDepth / 2;
            int maxDepth = minDepth - fishGroupIncrementDepth;

            fishGroup.Initialize(fishPrefab, reward, minDepth, maxDepth, maxShinyFishesPerGroup, shinyFishSpawnRate);

            fishGroup.SpawnFishes();
            previousFishGroupMinDepth = minDepth;
        }

        SpawnRareFishes();
    }

    // Check every fishGroup to see if we need to spawn a rare fish
    private void SpawnRareFishes()
    {
        for (int i = 0; i < fishGroupArray.Length; i++)
        {
            int currentMinDepth = fishGroupArray[i].minDepth;
            int currentMaxDepth = fishGroupArray[i].maxDepth;

            // Each of the maxRareFishesPerGroup attempts succeeds independently with probability
            // rareFishSpawnRate.
            for (int j = 0; j < maxRareFishesPerGroup; j++)
            {
                if (Random.Range(0f, 1f) > rareFishSpawnRate)
                {
                    continue;
                }

                // The +1 is needed because the integer Random.Range excludes its upper bound.
                // Example: with a distance of (2, 4), i = 1 and 5 groups, the pick is 3, 4 or 5,
                // and 5 is clamped to 4. The deeper group spawns the fish, but inside the current
                // group's depth band.
                int fishGroupIndex = Mathf.Min(fishGroupArray.Length - 1, i + Random.Range(rareFishDistance.x, rareFishDistance.y+1));
                fishGroupArray[fishGroupIndex].SpawnFish(currentMinDepth, currentMaxDepth);
            }
        }
    }

    /// <summary>
    /// The caller must keep latestSpawnedFishes below the array length. SpawnNextRareFishes reads
    /// the index before it is advanced.
    /// </summary>
    private void SpawnNextFishes()
    {
        fishGroupArray[latestSpawnedFishes].SpawnFishes();
        SpawnNextRareFishes();
        latestSpawnedFishes++;
    }

    private void SpawnNextRareFishes()
    {
        // Same rule as SpawnRareFishes, applied to a single group.
        int currentMinDepth = fishGroupArray[latestSpawnedFishes].minDepth;
        int currentMaxDepth = fishGroupArray[latestSpawnedFishes].maxDepth;

        for (int i = 0; i < maxRareFishesPerGroup; i++)
        {
            if (Random.Range(0f, 1f) > rareFishSpawnRate)
            {
                continue;
            }

            int fishGroupIndex = Mathf.Min(fishGroupArray.Length - 1, latestSpawnedFishes + Random.Range(rareFishDistance.x, rareFishDistance.y + 1));
            fishGroupArray[fishGroupIndex].SpawnFish(currentMinDepth, currentMaxDepth);
        }
    }

    public void SpawnChest( float hookDepth )
    {
        if ( !UseChests || !chestPrefab )
        {
            return;
        }

        // An existing chest keeps its x position and is only moved to the new depth, so no second
        // chest appears.
        if ( chestSpawned )
        {
            Debug.Log("Prout");
            // replace it
            chestSpawned.transform.position = new Vector3(
                chestSpawned.transform.position.x,
                Mathf.Min(hookDepth + ChestOffsetFromDivingDepth, ChestMinSpawningDepth),
                0f );
            return;
        }

        // don't spawn if it was spawned lately
        int timeSinceLastLootBox = dataManager.TimeSinceLastLootBox();
        // A negative time since the last loot box does not block spawning.
        if ( timeSinceLastLootBox < ChestSpawnCooldown && timeSinceLastLootBox >= 0 )
        {
            return;
        }

        // randomize it
        if ( Random.value >= ChestChanceToSpawn && !ForceChestSpawn  )
        {
            return;
        }

        // find a good spot :
        Vector3 randomPos = new Vector3(
            Random.Range(-CameraExtentX * 0.8f, CameraExtentX * 0.8f),
            Mathf.Min(hookDepth + ChestOffsetFromDivingDepth, ChestMinSpawningDepth),
            0f);

        chestSpawned = Instantiate(chestPrefab, randomPos, Quaternion.identity);
    }

    protected void Start() {
        HookEvents();

        UseDayNightCycle = ABTestUtility.CheckABTest("Daytime");
        UseChests = ABTestUtility.CheckABTest("Loot");


        // Picks a random starting phase. When the cycle is off, it instead sets the phase to 0 and
        // raises the event.
        DoDayTimeChange( true );

        if (NoAds) return;
        DalmevanSauce.ShowBanner();
    }

    private void HookEvents() {
        playerController.FishCaught += OnFishCaught;
    }

    private void OnFishCaught()
    {
        // After a catch every group is cleared and only the first three respawn; Update brings in
        // the rest as the player goes deeper.
        for (int i = 0; i < fishGroupArray.Length; i++)
        {
            fishGroupArray[i].ResetGroup();
        }

        latestSpawnedFishes = 0;
        for (int i = 0; i < 3; i++)
        {
            SpawnNextFishes();
        }
    }

    public void OnLootChestEvent(LootItemRef _ref)
    {
        lootChestVisual.gameObject.SetActive(true);
        lootChestVisual.SetLootChest(_ref);

    }
    protected void Update() {
        
        
        
        // Editor only: red lines mark the camera's horizontal extents down to -1000, and the T key
        // advances the day phase.
        if (Application.isEditor) {
            Debug.DrawLine(new Vector3(CameraExtentX, 0f, 0f), new Vector3(CameraExtentX, -1000f, 0f), Color.red);
            Debug.DrawLine(new Vector3(-CameraExtentX, 0f, 0f), new Vector3(-CameraExtentX, -1000f, 0f), Color.red);

            if (Input.GetKeyDown(KeyCode.T) )
            {
                DoDayTimeChange(false);
            }
        }

        CameraExtentY = new Vector2(mUtility.GetCameraBounds().min.y, mUtility.GetCameraBounds().max.y);

        if (latestSpawnedFishes < fishGroupArray.Length) {
            // Example: right after a catch latestSpawnedFishes is 3, so group 3 spawns once the
            // player drops below the bottom depth of group 0.
            if (playerController.transform.position.y < fishGroupArray[latestSpawnedFishes - 3].maxDepth) {
                SpawnNextFishes();
            }
        }

    }

    public void StartGame() {
        IsPlaying = true;
        GameStarted.Raise();
    }

    public void GameOver() {
        IsPlaying = false;
        GameEnded.Raise();
    }

    protected void OnApplicationPause(bool pause)
    {
        if (pause) {

        } else {
            CheckOfflineEarnings();

            // On resume the phase advances if more than five minutes have passed since the last
            // change. With the cycle off, lastDayChange keeps its default, so every resume calls
            // DoDayTimeChange, which only sets the phase back to 0.
            if ( ( System.DateTime.UtcNow.Subtract(lastDayChange).TotalMinutes > 5d) )
            {
                DoDayTimeChange( false );
            }
        }
    }

    private void CheckOfflineEarnings() {
        // Offline earnings are handled only while the player is in the Ready state.
        if (playerController.state != PlayerController.FishingState.Ready) return;
        dataManager.OnResumeGame();

        if (dataManager.GetOfflineEarnings() > 0) {
            if (menu) {
                menu.ShowOfflineEarnings();
            }
        }
    }

    public void DoDayTimeChange( bool random = false )
    {
        if ( !UseDayNightCycle )
        {
            CurrentDayTime = 0;
            ChangedDaytime.Raise();
            return;
        }


        if ( random )
        {
            // The upper bound is excluded, so the result runs from 0 to DayPhases - 1.
            CurrentDayTime = Random.Range(0,DayPhases);
        }
        else
        {
            CurrentDayTime++;
        }

        // Wraps the phase: with 4 phases, 3 advances to 4 and becomes 0.
        if ( CurrentDayTime >= DayPhases )
        {
            CurrentDayTime = 0;
        }

        ChangedDaytime.Raise();
        lastDayChange = System.DateTime.UtcNow;
    }

    public void ResetData() {
        // The static DataManager reference is dropped before PlayerPrefs are wiped and the scene
        // reloads.
        DataManager.Instance = null;
        mUtility.DeleteData();
        mUtility.ReloadActiveScene();
    }

    /// <summary>
    /// Set in Awake from NoAds or CMVersion by the first instance that registers.
    /// </summary>
    public static bool NoAdVersion = false;
}
