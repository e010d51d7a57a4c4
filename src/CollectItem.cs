/*
 * Pickup that reacts only to "Bullet" objects: it adds a coin and saves preferences when the
 * bullet's player is neither online nor in local multiplayer, then spawns particles and removes
 * its parent object.
 */
using UnityEngine;

public class CollectItem : MonoBehaviour
{
    public GameObject collectParticleSystem;

    public const string tagBullet = "Bullet";

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag != tagBullet)
        {
            return;
        }

        var cannon = other.gameObject.GetComponent<AssociatedPlayerState>().playerState;

        if (cannon != null && !cannon.isOnlinePlayer && GameSettings.playerMode != PlayerMode.LocalMultiplayer)
        {
            GameSettings.preferences.coins++;
            GameSettings.preferences.Save();
        }

        GameObject particleFollow = Instantiate(collectParticleSystem, transform.position, transform.rotation);
        // Removing the parent also removes this item; the particles are cleared after 5 seconds.
        Destroy(gameObject.transform.parent.gameObject);
        Destroy(particleFollow, 5);
    }
}
