using UnityEngine;

namespace MalbersAnimations
{
    /// <summary>Add this interface to any component that will Damage this Entity</summary>
    public interface IMDamagable
    {
        /// <summary>
        /// The lowercase name getDamaged must be matched exactly by implementers.
        /// </summary>
        void getDamaged(DamageValues DV);
    }
}
