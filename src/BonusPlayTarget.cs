/*
 * Moves the target's parent object toward endlocation every frame. Getting within 0.3 units
 * destroys it and adds a strike on the spawn controller. A trigger hit by a "Bullet"-tagged object
 * instead destroys it, plays the collect effect and records this target's Guid as collected.
 */
using UnityEngine;

public class BonusPlayTarget : QUARENEXBaseMonoBehaviour<BonusPlayTarget>
{
    public const string tagBullet = "Bullet";

    public Vector3 endlocation;
    public float speed = 10;
    public GameObject collectParticleSystem;
    /// <summary>
    /// Unique per instance, so CollectItem counts this target once even if several bullets hit it.
    /// </summary>
    private System.Guid Id = System.Guid.NewGuid();

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        var targetRoot = this.gameObject.GetParent();
        targetRoot.transform.position = Vector3.MoveTowards(targetRoot.transform.position, endlocation, speed * Time.deltaTime);

        if (Vector3.Distance(targetRoot.transform.position, endlocation) < 0.3f)
        {
            Destroy(targetRoot);
            TargetSpawnController.Instance.Strike += 1;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != tagBullet)
        {
            return;
        }

        GameObject destroyFX = Instantiate(this.collectParticleSystem, this.transform.position, this.transform.rotation);
        Destroy(this.gameObject.GetParent());
        Destroy(destroyFX, 2);

        TargetSpawnController.Instance.CollectItem(this.Id);
    }
}
