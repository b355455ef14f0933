/*
 * Runs the game in the stub engine and checks its behaviour end to end. Each test loads the Game
 * scene through Load, which sets the A/B cohort in an environment variable, then drives fixed
 * frames with EngineHost.Frame and resumes with EngineHost.Pause. Saved values live in a temporary
 * PlayerPrefs file that is emptied before every test, and every Load destroys all objects before
 * rebuilding the scene. The SpawnChest and Box helpers build the loot fixtures that the chest,
 * box-content and opening-screen tests reuse.
 */
using System.Linq;
using Dalmevan;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static GenericSpriteSheet;

// One class, so the tests run one at a time: the engine's state is static.
public class GameTests
{
    /// <summary>
    /// At this step, Run(60) advances one second of game time and Run(30) half a second.
    /// </summary>
    private const float Step = 1f / 60f;

    /// <summary>
    /// Runs once for the class: it points PlayerPrefs at a fresh temporary file through the
    /// PLAYERPREFS variable and registers the scene's build method, which every Load replays.
    /// </summary>
    static GameTests()
    {
        System.Environment.SetEnvironmentVariable("PLAYERPREFS", System.IO.Path.GetTempFileName());
        GameScene.Register();
    }

    /// <summary>
    /// xUnit builds a new instance for each test, so saved values are cleared and editor mode is
    /// off before every test; tests that press T turn isEditor on themselves.
    /// </summary>
    public GameTests()
    {
        PlayerPrefs.DeleteAll();
        Application.isEditor = false;
    }

    /// <summary>
    /// A null cohort removes the DALMEVAN_COHORT variable, so the game sees no A/B test; one frame
    /// runs before the new GameManager.Instance is returned.
    /// </summary>
    private static GameManager Load(string cohort = null)
    {
        System.Environment.SetEnvironmentVariable("DALMEVAN_COHORT", cohort);
        SceneManager.LoadScene("Game");
        EngineHost.Frame(Step);
        return GameManager.Instance;
    }

    private static void Run(int frames)
    {
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Frame(Step);
        }
    }

    /// <summary>
    /// Read through the current instance on each use, so it stays valid after a scene reload
    /// replaces the manager.
    /// </summary>
    private static FishGroup[] Groups => GameManager.Instance.CurrentArea.FishGroupArray;

    private static PlayerController Player => Object.FindObjectOfType<PlayerController>();

    /// <summary>
    /// Needs the Loot cohort. The spawn chance is zero, so the chest comes only from
    /// ForceChestSpawn; with the hook at -30 it appears at -50.
    /// </summary>
    private static LootChest SpawnChest()
    {
        GameManager game = Load("Loot");
        game.ChestChanceToSpawn = 0f;
        game.ForceChestSpawn = true;
        game.SpawnChest(-30f);
        EngineHost.Frame(Step);
        return Object.FindObjectOfType<LootChest>();
    }

    /// <summary>
    /// Each non-null name becomes a new LootItem with that name, and each null stays an empty slot:
    /// Box(null, "Boot") holds a null and an item named Boot.
    /// </summary>
    private static LootBox Box(params string[] names)
    {
        LootBox box = ScriptableObject.CreateInstance<LootBox>();
        box.Items = names.Select(name => name == null ? null : ScriptableObject.CreateInstance<LootItem>()).ToArray();
        for (int i = 0; i < names.Length; i++)
        {
            if (box.Items[i]) box.Items[i].name = names[i];
        }
        return box;
    }

    [Fact]
    public void Start_SetsUpTheAreaAndSpawnsEveryGroupInItsRange()
    {
        GameManager game = Load();

        Assert.Equal(60, Application.targetFrameRate);
        Assert.Equal(4.5f, game.CameraExtentX);
        Assert.Same(game.Areas[0], game.CurrentArea);
        // Group i has reward 10 + 5i, a top at -10 - 10i and a bottom 20 lower: for i = 2, reward
        // 20 between -30 and -50.
        for (int i = 0; i < Groups.Length; i++)
        {
            FishGroup group = Groups[i];
            Assert.Equal(10 + 5 * i, group.Reward);
            Assert.Equal(-10 - 10 * i, group.minDepth);
            Assert.Equal(group.minDepth - 20, group.maxDepth);
            Assert.All(group.Fishes.Take(5), fish => Assert.InRange(fish.transform.position.y, group.maxDepth, group.minDepth));
        }
    }

    [Fact]
    public void FishCaught_RespawnsTheFirstThreeGroupsThenSpawnsAheadOfThePlayer()
    {
        GameManager game = Load();
        EngineHost.SetField(game, "rareFishSpawnRate", 0f);
        GameObject oldFish = Groups[9].Fishes[0];

        Player.CatchFish();
        Assert.True(oldFish == null);
        // With rare fish off, catching a fish destroys every group's fish and refills only groups
        // 0 to 2.
        Assert.Equal(new[] { 5, 5, 5, 0, 0, 0, 0, 0, 0, 0 }, Groups.Select(group => group.Fishes.Count));

        EngineHost.Frame(Step);
        Assert.Empty(Groups[3].Fishes);
        // Group 3 starts at -40 and group 4 at -50; with the player at -31, only group 3 fills.
        Player.transform.position = new Vector3(0f, -31f, 0f);
        EngineHost.Frame(Step);
        Assert.Equal(5, Groups[3].Fishes.Count);
        Assert.Empty(Groups[4].Fishes);
    }

    [Fact]
    public void SpawnChest_PlacesAChestBelowTheHookThenMovesIt()
    {
        LootChest chest = SpawnChest();
        GameManager game = GameManager.Instance;

        Assert.Equal(-50f, chest.transform.position.y);
        // The chest's x stays within 80% of the camera's half width; a second call with the hook
        // at -100 moves this chest to -90.
        Assert.InRange(chest.transform.position.x, -0.8f * game.CameraExtentX, 0.8f * game.CameraExtentX);
        game.SpawnChest(-100f);
        Assert.Equal(-90f, chest.transform.position.y);
    }

    [Fact]
    public void SpawnChest_HeldBackByCohortChanceAndCooldown()
    {
        GameManager game = Load();
        game.ForceChestSpawn = true;
        game.SpawnChest(-30f);
        Assert.Null(Object.FindObjectOfType<LootChest>());

        game = Load("Loot");
        // Inside the cohort but unforced, a zero chance gives no chest.
        game.ChestChanceToSpawn = 0f;
        game.SpawnChest(-30f);
        Assert.Null(Object.FindObjectOfType<LootChest>());

        // Once a box has just been opened, even a forced spawn is held back.
        LootBoxManager.Instance.GetLootBoxContent(Box("Pearl"));
        game.ForceChestSpawn = true;
        game.SpawnChest(-30f);
        Assert.Null(Object.FindObjectOfType<LootChest>());
    }

    [Fact]
    public void DayPhase_DaytimeCohortStartsInRangeAndTAdvancesAndWraps()
    {
        Application.isEditor = true;
        GameManager game = Load("Daytime");
        int changes = 0;
        game.ChangedDaytime += () => changes++;
        // Each T press moves the phase one step around 0 to 3, so a start of 2 goes 3, 0, 1, 2 and
        // raises ChangedDaytime four times.
        int start = game.CurrentDayTime;

        Assert.InRange(start, 0, 3);
        for (int i = 1; i <= 4; i++)
        {
            EngineHost.Frame(Step, KeyCode.T);
            Assert.Equal((start + i) % 4, game.CurrentDayTime);
        }
        Assert.Equal(4, changes);
    }

    [Fact]
    public void DayPhase_StaysZeroWithoutTheCohort_AndAdvancesOnResumeAfterFiveMinutes()
    {
        Application.isEditor = true;
        GameManager game = Load();
        EngineHost.Frame(Step, KeyCode.T);
        Assert.Equal(0, game.CurrentDayTime);

        game = Load("Daytime");
        int start = game.CurrentDayTime;
        // Pause(false) is a resume. Straight after loading it keeps the phase; with the last
        // change six minutes back, it advances one step.
        EngineHost.Pause(false);
        Assert.Equal(start, game.CurrentDayTime);
        EngineHost.SetField(game, "lastDayChange", System.DateTime.UtcNow.AddMinutes(-6));
        EngineHost.Pause(false);
        Assert.Equal((start + 1) % 4, game.CurrentDayTime);
    }

    [Fact]
    public void StartGameAndGameOver_SetIsPlayingAndRaiseTheirEvents()
    {
        GameManager game = Load();
        string raised = "";
        game.GameStarted += () => raised += "started ";
        game.GameEnded += () => raised += "ended";

        game.StartGame();
        Assert.True(game.IsPlaying);
        game.GameOver();
        Assert.False(game.IsPlaying);
        Assert.Equal("started ended", raised);
    }

    [Fact]
    public void OfflineEarnings_ShownOnResumeForTheMinutesAway_ButNotWhileFishing()
    {
        Load();
        Assert.False(InfoView.Instance.gameObject.activeSelf);

        // The pause time is saved as UTC ticks in a string, and five minutes away yields 15 in the
        // popup; a resume while fishing shows nothing.
        PlayerPrefs.SetString("LastPauseTime", System.DateTime.UtcNow.AddMinutes(-5).Ticks.ToString());
        Player.state = PlayerController.FishingState.Fishing;
        EngineHost.Pause(false);
        Assert.False(InfoView.Instance.gameObject.activeSelf);

        Player.state = PlayerController.FishingState.Ready;
        EngineHost.Pause(false);
        Assert.True(InfoView.Instance.gameObject.activeSelf);
        Assert.Equal("Offline earnings: 15", InfoView.Instance.PopupText.text);
    }

    [Fact]
    public void ResetData_ClearsSavedValuesAndReloadsTheScene()
    {
        GameManager game = Load();
        LootBoxManager.Instance.GetLootBoxContent(Box("Pearl"));

        // The old manager compares equal to null once destroyed. After the reset, the opened
        // item's key is gone and TimeSinceLastLootBox reports -1.
        game.ResetData();
        Assert.True(game == null);
        Assert.NotNull(GameManager.Instance);
        Assert.False(PlayerPrefs.HasKey("LootItem_Pearl"));
        Assert.Equal(-1, DataManager.Instance.TimeSinceLastLootBox());
    }

    [Fact]
    public void LootChest_HooksFliesToTheBoatExpandsAndGivesItsItem()
    {
        LootChest chest = SpawnChest();
        Rigidbody2D playerBody = Player.GetComponent<Rigidbody2D>();

        chest.Hook(Player.transform.position, playerBody);
        Assert.Equal("Mystery\nChest!", Object.FindObjectOfType<TextMeshPro>().text);
        Assert.Same(playerBody, chest.GetComponent<HingeJoint2D>().connectedBody);

        // The chest is not yet under the boat after one second, but it is after two.
        chest.MoveToBoat(GameScene.Boat, GameScene.BoatHighPoint);
        Run(60);
        Assert.Null(chest.transform.parent);
        Run(60);
        Assert.Same(GameScene.Boat, chest.transform.parent);

        // Detaches the chest and fires the Animator trigger spelled Expend; Replaced then destroys
        // the chest and shows the chest visual and the first UI child.
        chest.StartExpansion();
        Assert.Null(chest.transform.parent);
        Assert.Contains("Expend", chest.GetComponent<Animator>().Triggers);

        chest.Replaced();
        Assert.True(chest == null);
        Assert.True(GameManager.Instance.lootChestVisual.gameObject.activeSelf);
        Assert.True(UIManager.Instance.transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void ChestOpeningScreen_ShowsTheItemThenTheCloseButton_AndHandsBackToThePlayer()
    {
        SpawnChest().Replaced();
        LootChestVisual visual = GameManager.Instance.lootChestVisual;
        Transform ui = UIManager.Instance.transform;
        Player.state = PlayerController.FishingState.Recap;

        // The second OpenChest comes half a second after the first. 65 frames after the first
        // call, child 1 names the item and child 2 shows; child 3 appears only 45 frames later.
        visual.OpenChest();
        Run(30);
        visual.OpenChest();
        Run(35);
        Assert.Contains("Open", visual.animator.Triggers);
        Assert.Equal("Pearl", ui.GetChild(1).GetComponent<TextMeshProUGUI>().text);
        Assert.True(ui.GetChild(2).gameObject.activeSelf);
        Assert.False(ui.GetChild(3).gameObject.activeSelf);
        Run(45);
        Assert.True(ui.GetChild(3).gameObject.activeSelf);

        // Closing hides the visual and the item name and moves the player from Recap to Ready.
        visual.CloseChest();
        Assert.False(visual.gameObject.activeSelf);
        Assert.False(ui.GetChild(1).gameObject.activeSelf);
        Assert.Equal(PlayerController.FishingState.Ready, Player.state);
    }

    [Fact]
    public void BoxContent_NewItemsFirst_RefsWithoutAnItemLast_AndNothingNewTwice()
    {
        Load();
        LootBoxManager.Instance.GetLootBoxContent(Box("Boot"));
        // Boot was opened just before, so it is not new here. NextItem gives the new Pearl first,
        // then Boot, then the null slot's ref with a null Item, then null.
        LootBox box = Box(null, "Boot", "Pearl");
        LootChest chest = new GameObject("Chest").AddComponent<LootChest>();
        chest.Box = box;

        LootItemRef first = chest.NextItem;
        Assert.Equal("Pearl", first.Item.name);
        Assert.True(first.New);
        Assert.Equal("Boot", chest.NextItem.Item.name);
        Assert.Null(chest.NextItem.Item);
        Assert.Null(chest.NextItem);

        LootChest again = new GameObject("Chest").AddComponent<LootChest>();
        again.Box = box;
        // The first item from a second chest on the same box is no longer new.
        Assert.False(again.NextItem.New);
    }

    [Fact]
    public void SpriteSheet_ShowsTheSpriteOfTheCurrentFrame()
    {
        Load();
        GenericSpriteSheet sheet = Groups[0].Fishes[0].GetComponent<GenericSpriteSheet>();

        sheet.CurrentFrame = 1f;
        EngineHost.Frame(Step);
        Assert.Same(sheet.Animations[0].AllFrames[1], sheet.GetComponent<SpriteRenderer>().sprite);
    }

    [Theory]
    [InlineData(ClampMethod.Loop, RoundingMethod.Floor, false, -3f, 1)]
    [InlineData(ClampMethod.PingPong, RoundingMethod.Floor, false, 5f, 2)]
    [InlineData(ClampMethod.Clamp, RoundingMethod.Floor, false, 7f, 3)]
    [InlineData(ClampMethod.Clamp, RoundingMethod.Floor, true, 0f, 3)]
    [InlineData(ClampMethod.Clamp, RoundingMethod.Floor, false, 1.6f, 1)]
    [InlineData(ClampMethod.Clamp, RoundingMethod.Round, false, 1.6f, 2)]
    [InlineData(ClampMethod.Clamp, RoundingMethod.Ceil, false, 1.2f, 2)]
    public void SpriteSheet_FrameRules(ClampMethod clamping, RoundingMethod rounding, bool reverse, float frame, int expected)
    {
        // With four sprites, Loop wraps -3 to 1 and Clamp holds 7 at the last index, 3. Reverse
        // play turns frame 0 into 3. Floor and Round read 1.6 as 1 and 2, and Ceil reads 1.2 as 2.
        Sprite[] sprites = { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        GameObject go = new GameObject("Sheet");
        SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
        GenericSpriteSheet sheet = go.AddComponent<GenericSpriteSheet>();
        sheet.Animations = new[] { new SpriteAnim { AllFrames = sprites, Clamping = clamping, Rounding = rounding, PlayInReverse = reverse } };
        sheet.CurrentFrame = frame;

        EngineHost.Frame(Step);
        Assert.Same(sprites[expected], renderer.sprite);
    }

    [Fact]
    public void GodRay_FadesInOverFramesTurnsAndResetHidesIt()
    {
        Load();
        GameManager.Instance.lootChestVisual.gameObject.SetActive(true);
        GodRay ray = GameManager.Instance.lootChestVisual.godray;
        Assert.All(ray.spriteRenderers, sr => Assert.Equal(0f, sr.color.a));

        ray.Appear();
        // Half a second after Appear the alpha is part way up; after two seconds every renderer is
        // opaque and the ray has turned.
        Run(30);
        Assert.InRange(ray.spriteRenderers[0].color.a, 0.1f, 0.9f);
        Run(90);
        Assert.All(ray.spriteRenderers, sr => Assert.True(sr.color.a >= 1f));
        Assert.True(ray.transform.rotation.eulerAngles.z > 0f);

        ray.Reset();
        Assert.All(ray.spriteRenderers, sr => Assert.Equal(0f, sr.color.a));
    }

    [Fact]
    public void Utility_MeasuresTheCameraAndMapsValues()
    {
        Load();
        Camera.main.orthographicSize = 5f;
        // With orthographic size 5, the half height is 5 and the half width is 2.8125, 0.5625 of
        // it; the edge runs from the top-left corner anticlockwise and back to its start.
        Assert.Equal(new Vector3(2.8125f, 5f, 0f), mUtility.GetCameraBounds().extents);

        mUtility.AddColliderToCamera(true);
        EdgeCollider2D edge = Camera.main.GetComponent<EdgeCollider2D>();
        Assert.True(edge.isTrigger);
        Assert.Equal(new[] { new Vector2(-2.8125f, 5f), new Vector2(-2.8125f, -5f), new Vector2(2.8125f, -5f), new Vector2(2.8125f, 5f), new Vector2(-2.8125f, 5f) }, edge.points);

        // ConvertRange maps 5 in 0..10 to 0.5, and AdjustPoint rounds each coordinate to two
        // decimals: 1.234 to 1.23, 5.678 to 5.68.
        Assert.Equal(0.5f, mUtility.ConvertRange(5f, 0f, 10f));
        Assert.Equal(3, mUtility.Interval(5, 2));
        Vector2 point = mUtility.AdjustPoint(new Vector2(1.234f, 5.678f), 2);
        Assert.Equal(1.23f, point.x, 4);
        Assert.Equal(5.68f, point.y, 4);
    }

    [Fact]
    public void AreaChoice_TestAreaFirst_ElseTheInspectorValuesStay()
    {
        GameManager game = Load();
        FishingArea testArea = ScriptableObject.CreateInstance<FishingArea>();
        testArea.FishGroupArray = new[] { new FishGroup() };
        testArea.FishGroupBaseReward = 100;
        game.TestArea = testArea;
        // A copy made while TestArea is set uses that area and gives its one group the base reward
        // of 100.
        Assert.Same(testArea, Object.Instantiate(game).CurrentArea);
        Assert.Equal(100, testArea.FishGroupArray[0].Reward);

        FishGroup[] inspectorGroups = { new FishGroup(), new FishGroup() };
        game.TestArea = null;
        game.Areas = null;
        EngineHost.SetField(game, "fishGroupArray", inspectorGroups);
        EngineHost.SetField(game, "fishGroupBaseReward", 7);
        // With no test area and no Areas, CurrentArea stays null and the inspector groups get 7
        // plus 5 per index: 7 and 12.
        Assert.Null(Object.Instantiate(game).CurrentArea);
        Assert.Equal(new[] { 7, 12 }, inspectorGroups.Select(group => group.Reward));
    }

    [Fact]
    public void RareFishes_LandDeeperAtTheShallowerGroupsDepth_ClampedToTheLastGroup()
    {
        GameManager game = Load();
        FishingArea area = ScriptableObject.CreateInstance<FishingArea>();
        area.FishGroupArray = Enumerable.Range(0, 10).Select(i => new FishGroup()).ToArray();
        area.FishGroupIncrementDepth = 20;
        area.MaxRareFishesPerGroup = 1;
        area.RareFishSpawnRate = 1f;
        game.TestArea = area;
        Object.Instantiate(game);

        FishGroup[] groups = area.FishGroupArray;
        // Ten groups of five plus one rare fish each make 60. No rare fish land in groups 0 or 1,
        // and group 9 holds at least 8 fish, one of them above its minDepth.
        Assert.Equal(60, groups.Sum(group => group.Fishes.Count));
        Assert.Equal(5, groups[0].Fishes.Count);
        Assert.Equal(5, groups[1].Fishes.Count);
        Assert.True(groups[9].Fishes.Count >= 8);
        Assert.Contains(groups[9].Fishes, fish => fish.transform.position.y > groups[9].minDepth);
    }

    [Theory]
    [InlineData(null, false)]
    [InlineData("Daytime", false)]
    [InlineData("Loot", true)]
    public void CheckABTest_TrueOnlyForTheTestsOwnCohort(string cohort, bool expected)
    {
        System.Environment.SetEnvironmentVariable("DALMEVAN_COHORT", cohort);
        // The result is true only when the cohort variable equals the name asked for, so an unset
        // cohort or Daytime gives false for Loot.
        Assert.Equal(expected, ABTestUtility.CheckABTest("Loot"));
    }
}
