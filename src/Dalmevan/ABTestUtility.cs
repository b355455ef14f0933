/*
 * Returns true only when the player's cohort from DalmevanSauce is non-empty and exactly equals
 * the given test name.
 */
namespace Dalmevan
{
    public static class ABTestUtility
    {
        public static bool CheckABTest(string test) {

            if (!string.IsNullOrEmpty(DalmevanSauce.GetPlayerCohort())) {

                if (DalmevanSauce.GetPlayerCohort() == test) return true;

                return false;
            }

            return false;
        }
    }
}
