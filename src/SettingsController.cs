/*
 * Component holding the inspector-assigned list of cannon skin data.
 */
using System.Collections.Generic;
using UnityEngine;

public class SettingsController : QUARENEXBaseMonoBehaviour<SettingsController> {
          
    public List<CannonSkinData> barrelMaterials;
             
}
