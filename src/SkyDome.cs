using UnityEngine;

public class SkyDome : MonoBehaviour
{
    public Transform player;
    private Vector3 pos;

    // Update is called once per frame
    void Update()
    {
        pos = transform.position;
        pos.z = player.position.z;

        transform.position= pos;
    }
}
