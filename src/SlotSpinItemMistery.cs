/*
 * Shows Quantity in multiplierText, set on start and refreshed whenever the two differ.
 */
using UnityEngine;

public class SlotSpinItemMistery : SlotSpinItem
{
    public UnityEngine.UI.Text multiplierText;

    protected override void OnStart()
    {
        this.multiplierText.text = this.Quantity.ToString();
    }

    private void LateUpdate()
    {
        if (this.multiplierText.text != this.Quantity.ToString())
        {
            this.multiplierText.text = this.Quantity.ToString();
        }
    }
}
