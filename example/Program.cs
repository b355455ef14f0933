using System;
using UnityEngine;
using UnityEngine.SceneManagement;

// Does the engine's part: loads the "Game" scene, runs about two seconds of frames, then puts the
// game away as a phone does, and prints what the screen shows.
GameScene.Register();
SceneManager.LoadScene("Game");
for (int frame = 0; frame < 120; frame++)
{
    EngineHost.Frame(1f / 60f);
}
EngineHost.Pause(true);

GameManager game = GameManager.Instance;
Console.WriteLine("Area: " + game.CurrentArea.name);
for (int i = 0; i < game.CurrentArea.FishGroupArray.Length; i++)
{
    FishGroup group = game.CurrentArea.FishGroupArray[i];
    Console.WriteLine($"Group {i}: {group.minDepth} to {group.maxDepth}, reward {group.Reward}, {group.Fishes.Count} fishes");
}
Console.WriteLine("Day phase: " + game.CurrentDayTime);
if (InfoView.Instance.gameObject.activeInHierarchy)
{
    Console.WriteLine("Popup: " + InfoView.Instance.PopupText.text);
}
