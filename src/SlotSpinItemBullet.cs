/*
 * Shows the item's Quantity in multiplierText, set on start and refreshed in LateUpdate whenever
 * it differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlotSpinItemBullet : SlotSpinItem
{
    public BulletData bulletData;
    public Text multiplierText;

    protected override void OnStart()
    {
        this.multiplierText.text = this.Quantity.ToString();
    }

    /// <summary>
    /// Catches later changes to Quantity, such as SpinWinController doubling it after a free spin.
    /// </summary>
    private void LateUpdate()
    {
        if (this.multiplierText.text != this.Quantity.ToString())
        {
            this.multiplierText.text = this.Quantity.ToString();
        }
    }
}
