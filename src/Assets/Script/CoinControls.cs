using UnityEngine;

// Pulled towards the player while the magnet is on
public class CoinControls : MonoBehaviour
{
    public bool attractFlag;
    public float speed = 40f;
    private Transform player;

    void Start()
    {
        player = GameObject.FindWithTag("Player").transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (attractFlag)
        {
            transform.position = Vector3.MoveTowards(transform.position, player.position, speed * Time.deltaTime);
        }
    }
}
