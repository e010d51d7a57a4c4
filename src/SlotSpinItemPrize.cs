/// <summary>
/// Reel item whose win at Quantity 1 or more opens CollectPrize.
/// </summary>
public class SlotSpinItemPrize : SlotSpinItem
{
}
