/*
 * Holds one bullet's tuning values and UI sprites, and works out whether it is available from the
 * saved inventory. Reading isUnlocked has a side effect: it copies the matching inventory entry's
 * count into Count, so Count is only current after isUnlocked has been read. GetBulletTransform
 * gives the FireController body when one is attached, or else this object's own transform.
 */
using System.Linq;
using UnityEngine;

public class BulletData : MonoBehaviour
{
    public enum TorqueDirection
    {
        forward,

        up,

        right
    }

    public TorqueDirection torqueDirection;

    public float baseTorqueAmount;

    public Sprite Image;

    public Sprite ImageDisabled;

    public Sprite ImageSelected;

    public string Title;

    public string Description;

    public float Power = 50;

    public float BasePower = 5f;

    public float MaxAccuracy = 10;

    public float MaxTorque = 10f;

    [Range(0, 1)]
    public float DistanceValue;

    [Range(0, 1)]
    public float BounceValue;

    [Range(0, 1)]
    public float FrictionValue;

    [Range(0, 1)]
    public float AccuracyValue = 0.5f;

    [Range(0, 1)]
    public float SpinValue = 0.5f;

    public float maxWaterSkip;

    public float maxWaterSkipWithSpin;

    public bool canFloat;

    public float maxTargetSize = 2f;

    public float minTargetSize = 1f;

    /// <summary>
    /// Multiplier to adjust the UI power meter filling speed.
    /// </summary>
    public float PowerMeterSpeedMultiplier = 1f;

    /// <summary>
    /// Multiplier to adjust the UI accuracy meter filling speed.
    /// </summary>
    public float AccuracyMeterSpeedMultiplier = 1f;

    /// <summary>
    /// Only isUnlocked writes Count, through this private setter.
    /// </summary>
    public int Count { get; private set; }

    public bool isUnlocked
    {
        get
        {
            var unlocked = GameSettings.preferences.bulletInventory.Items.FirstOrDefault(x => x.Id == ID);
            // When no inventory item matches ID, Count keeps its previous value, which starts at
            // 0.
            if (unlocked != null)
            {
                this.Count = unlocked.Count;
            }

            // overrideUnlocked wins regardless of Count; otherwise a count of 0 reads as locked.
            return this.overrideUnlocked ? true : this.Count > 0;
        }
    }

    public bool overrideUnlocked;

    public int ID;

    public Transform GetBulletTransform()
    {
        var fireController = GetComponent<FireController>();
        if (fireController != null)
        {
            return fireController.getBodyTransform();
        }

        return this.transform;
    }
}
