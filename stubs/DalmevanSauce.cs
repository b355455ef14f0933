// Stand-in for the publisher's ads and A/B test SDK. The player's cohort is the environment
// variable DALMEVAN_COHORT; no ads are shown here, a banner is only logged.
namespace Dalmevan
{
    public static class DalmevanSauce
    {
        public static string GetPlayerCohort() => System.Environment.GetEnvironmentVariable("DALMEVAN_COHORT");

        public static void ShowBanner() => UnityEngine.Debug.Log("DalmevanSauce: banner shown");
    }
}
