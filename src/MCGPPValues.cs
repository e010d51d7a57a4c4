/*
 * Two persisted bool flags, one per tour unlock and one for restored purchases; both parse stored
 * text case-insensitively and fall back to false.
 */
using System;
public class IAPTourUnlocked : MCGPPValueBase<bool>
{
    /// <summary>
    /// The key suffix is tourIndex plus one, in two digits, so index 1 gives T02.
    /// </summary>
    public IAPTourUnlocked(int tourIndex) : base(string.Format("svar.iap.001-T{0}",(tourIndex+1).ToString("00"))) {
        TourIndex = tourIndex;
    }
    protected override bool onConvertValue(string val)
    {
        bool retVal = false;
        if (!bool.TryParse((val ?? string.Empty).ToLower(), out retVal))
        {
            retVal = false;
        }
        return retVal;
    }

    public int TourIndex { get; private set; }
}

public class IAPPurchasesRestored : MCGPPValueBase<bool>
{
    public IAPPurchasesRestored() : base(string.Format("svar.iap.rr"))
    {

    }
    protected override bool onConvertValue(string val)
    {
        bool retVal = false;
        if (!bool.TryParse((val ?? string.Empty).ToLower(), out retVal))
        {
            retVal = false;
        }
        return retVal;
    }
}
