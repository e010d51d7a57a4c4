using UnityEngine;

public class BonusPlayBulletController : QUARENEXBaseMonoBehaviour<BonusPlayBulletController>
{

    /// <summary>
    /// Launch speed passed on to the projectile by BonusPlayFireController.
    /// </summary>
    public float power = 250;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
