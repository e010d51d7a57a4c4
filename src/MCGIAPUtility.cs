/*
 * Holds static persisted flags for tour unlocks and for purchases having been restored; only tour
 * index 1 is registered.
 */
using System.Collections.Generic;
using System.Linq;

public static class MCGIAPUtility
{
    private static List<IAPTourUnlocked> _toursUnlocked = new List<IAPTourUnlocked>
    {
        new IAPTourUnlocked(1),
    };

    public static IAPPurchasesRestored PurchasesRestored = new IAPPurchasesRestored();

    public static bool IsTourUnlocked(int tourIndex)
    {
        // FirstOrDefault yields false for an unregistered index, so IsTourUnlocked(0) is false.
        var res = _toursUnlocked.Where(x=> x.TourIndex == tourIndex).Select(x => x.Value).FirstOrDefault();
        return res;
    }

    public static void UnlockTour(int tourIndex)
    {
        var comp = _toursUnlocked.FindIndex(x => x.TourIndex == tourIndex);
        // Unregistered indexes are ignored with no error.
        if (comp < 0)
        {
            return;
        }


        _toursUnlocked[comp].Value = true;
    }

}
