using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The "Game" scene, built as the engine loads it: each object is created inactive, given its
/// inspector values, then woken in order. Art is blank.
/// </summary>
public static class GameScene
{
    public static Transform Boat;
    public static Transform BoatHighPoint;

    public static void Register()
    {
        SceneManager.Register("Game", Build);
    }

    private static GameObject Create(string name, Transform parent = null, bool active = false)
    {
        GameObject go = new GameObject(name);
        go.SetActive(active);
        go.transform.SetParent(parent);
        return go;
    }

    private static T Asset<T>(string name) where T : ScriptableObject, new()
    {
        T asset = ScriptableObject.CreateInstance<T>();
        asset.name = name;
        return asset;
    }

    private static void Build()
    {
        GameObject mainCamera = Create("Main Camera");
        mainCamera.AddComponent<Camera>().orthographicSize = 8f;

        GameObject player = Create("Player");
        PlayerController playerController = player.AddComponent<PlayerController>();
        player.AddComponent<Rigidbody2D>();

        GameObject data = Create("DataManager");
        DataManager dataManager = data.AddComponent<DataManager>();
        EngineHost.SetField(dataManager, "offlineEarningsPerMinute", 3);
        data.AddComponent<LootBoxManager>();

        GameObject ui = Create("UI");
        UIManager uiManager = ui.AddComponent<UIManager>();
        uiManager.UiLootBox = ui.AddComponent<UiLootBox>();
        EngineHost.SetField(uiManager.UiLootBox, "openButton", Create("OpenButton", ui.transform));
        EngineHost.SetField(uiManager.UiLootBox, "itemName", Create("ItemName", ui.transform).AddComponent<TextMeshProUGUI>());
        EngineHost.SetField(uiManager.UiLootBox, "newLabel", Create("NewLabel", ui.transform));
        EngineHost.SetField(uiManager.UiLootBox, "closeButton", Create("CloseButton", ui.transform));
        InfoView infoView = Create("InfoView", ui.transform, true).AddComponent<InfoView>();
        infoView.PopupText = Create("PopupText", infoView.transform, true).AddComponent<TextMeshProUGUI>();

        GameObject visual = Create("LootChestVisual");
        LootChestVisual lootChestVisual = visual.AddComponent<LootChestVisual>();
        lootChestVisual.animator = visual.AddComponent<Animator>();
        lootChestVisual.playerController = playerController;
        GameObject godRay = Create("GodRay", visual.transform, true);
        lootChestVisual.godray = godRay.AddComponent<GodRay>();
        lootChestVisual.godray.spriteRenderers = new[] { Create("Ray", godRay.transform, true), Create("Ray", godRay.transform, true) }
            .Select(ray => ray.AddComponent<SpriteRenderer>()).ToList();

        Boat = Create("Boat", null, true).transform;
        BoatHighPoint = Create("HighPoint", Boat, true).transform;
        BoatHighPoint.position = new Vector3(0f, 3f, 0f);

        Transform prefabs = Create("Prefabs").transform;
        GameObject fish = Create("Fish", prefabs, true);
        fish.AddComponent<SpriteRenderer>();
        fish.AddComponent<GenericSpriteSheet>().Animations = new[]
        {
            new GenericSpriteSheet.SpriteAnim { Name = "Swim", AllFrames = new[] { new Sprite(), new Sprite() } }
        };

        GameObject score = Create("ScoreIncrement", prefabs, true);
        score.AddComponent<RectTransform>();
        score.AddComponent<TextMeshPro>();
        EngineHost.SetField(score.AddComponent<ScoreIncrementEffect>(), "rarityColors", new[] { Color.white, Color.red });

        GameObject chestObject = Create("Chest", prefabs, true);
        GameObject body = Create("Body", chestObject.transform, true);
        LootChest chest = chestObject.AddComponent<LootChest>();
        chestObject.AddComponent<Rigidbody2D>();
        chestObject.AddComponent<Animator>();
        chestObject.AddComponent<HingeJoint2D>();
        chestObject.AddComponent<Collider2D>();
        chest.Bottom = Create("Bottom", body.transform, true).AddComponent<SpriteRenderer>();
        chest.Top = Create("Top", body.transform, true).AddComponent<SpriteRenderer>();
        chest.ShinyEffect = Create("ShinyEffect", chestObject.transform, true);
        chest.pivotPoint = Create("PivotPoint", chestObject.transform, true);
        chest.Box = Asset<LootBox>("Box");
        chest.Box.Items = new[] { Asset<LootItem>("Pearl"), Asset<LootItem>("Golden Hook"), Asset<LootItem>("Old Boot") };
        chest.ScoreIncrementPrefab = score.GetComponent<ScoreIncrementEffect>();

        FishingArea area = Asset<FishingArea>("Coast");
        area.FishGroupArray = Enumerable.Range(0, 10).Select(i => new FishGroup()).ToArray();
        area.FishGroupBaseReward = 10;
        area.FishGroupIncrementReward = 5;
        area.FishGroupIncrementDepth = 20;
        area.MaxRareFishesPerGroup = 1;
        area.RareFishSpawnRate = 0.1f;
        area.MaxShinyFishesPerGroup = 1;
        area.ShinyFishSpawnRate = 0.05f;

        GameObject game = Create("GameManager");
        GameManager gameManager = game.AddComponent<GameManager>();
        gameManager.Areas = new[] { area };
        gameManager.lootChestVisual = lootChestVisual;
        EngineHost.SetField(gameManager, "fishGroupMinDepth", -10);
        EngineHost.SetField(gameManager, "fishPrefab", fish);
        EngineHost.SetField(gameManager, "dataManager", dataManager);
        EngineHost.SetField(gameManager, "chestPrefab", chest);

        foreach (GameObject root in new[] { mainCamera, player, data, ui, game })
        {
            root.SetActive(true);
        }
    }
}
