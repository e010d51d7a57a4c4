/*
 * Spawns a bullet from bulletPrefab at this object's position, under the same parent and
 * kinematic, so it stays put until CatapultStoneAction2 launches it; it is destroyed after 15
 * seconds either way.
 */
using UnityEngine;

public class CatapultStoneAction1 : TransformAction
{
    private CatapultStoneAction1 interstitialAd;
    public static CatapultStoneAction1 Instance { get; set; }
    public GameObject bulletPrefab;
    public GameObject bullet { get; set; }
    public bool Enabled = true;

    void Awake()
    {
        // Each Awake overwrites Instance, so the last one to wake is the one returned.
        Instance = this;
    }

    protected override void OnRun()
    {
        if (Enabled && this.bulletPrefab != null)
        {
            //one more bullet pls
            bullet = Instantiate(this.bulletPrefab);
            bullet.transform.position = this.transform.position;
            bullet.transform.parent = this.transform.parent;
            Destroy(bullet, 15);
            Rigidbody rB = bullet.GetComponent<Rigidbody>();
            rB.isKinematic = true;
        }
    }
}
