/*
 * While PlayerControls.missleFlag is set, destroys the obstacle the missile touches and the
 * missile itself, spawning an explosion at the missile.
 */
using UnityEngine;

public class Missile : MonoBehaviour
{
    public GameObject explosion;

    void OnTriggerEnter(Collider other) {
        if (other.tag == "obstacle" && PlayerControls.missleFlag)
        {
            Instantiate(explosion, transform.position, transform.rotation);
            Destroy(other.gameObject);
            Destroy(transform.gameObject);
        }
    }

    /// <summary>
    /// The exit check covers an obstacle that was already overlapping when the flag was set.
    /// </summary>
    void OnTriggerExit(Collider other) {
        if (other.tag == "obstacle" && PlayerControls.missleFlag)
        {
            Instantiate(explosion, transform.position, transform.rotation);
            Destroy(other.gameObject);
            Destroy(transform.gameObject);
        }
    }
}
