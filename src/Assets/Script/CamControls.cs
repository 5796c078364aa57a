using UnityEngine;

public class CamControls : MonoBehaviour
{
    public static bool firstPersonFlag = false, backFlag = false;
    public Transform player;
    public Vector3 offset = new Vector3(0, 3, -8);
    public Vector3 eyeOffset = new Vector3(0, 0.5f, 0.6f);

    // Update is called once per frame
    void Update()
    {
        if (firstPersonFlag)
        {
            transform.position = player.position + eyeOffset;
        }
        else
        {
            // behind the player, also when coming back from first person
            transform.position = player.position + offset;
            backFlag = false;
        }
    }
}
