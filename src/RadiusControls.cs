using UnityEngine;

public class RadiusControls : MonoBehaviour
{
    public Transform player;
    public Transform coin;
    private Vector3 pos;

    // Start is called before the first frame update
    void Start()
    {
        updateRadius();
    }

    // Update is called once per frame
    void Update()
    {
        pos = transform.position;
        pos.z = player.position.z;

        transform.position = pos;
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag == "coin" && player.GetComponent<PlayerControls>().magnetFlag)
        {
            other.GetComponent<CoinControls>().attractFlag = true;
        }
    }

    public void updateRadius()
    {
        transform.localScale = new Vector3(PowerUpDesc.radius, 1, 1);
    }
}
