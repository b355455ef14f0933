using UnityEngine;
using Dalmevan;

public class PlayerController : MonoBehaviour
{
    public enum FishingState { Ready, Fishing, Recap }

    public FishingState state;
    public event System.Action FishCaught;

    public void CatchFish()
    {
        FishCaught.Raise();
    }

    public void FinishRecapGameAfterChest()
    {
        state = FishingState.Ready;
    }
}
