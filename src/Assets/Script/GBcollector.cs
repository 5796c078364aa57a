/*
 * Keeps this object trailing the player by 6 units along z and uses its trigger to recycle the
 * track. Obstacles are destroyed as it leaves them. Reaching a section's end trigger spawns a
 * random track set ahead of that section, and leaving the trigger destroys the section's root
 * object. The static flag is shared by every instance and pairs an enter with its exit, so each
 * section spawns one successor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GBcollector : MonoBehaviour
{
    /// <summary>
    /// Set on entering an end trigger and cleared on leaving it; if the enter was not seen, the
    /// exit branch spawns the track itself.
    /// </summary>
    static bool endTriggerFlag = false;
    Vector3 newTrack;
    Transform trackSet;
    Transform track;
    int trackIndex;
    float trackHeight;
    public Transform[] trackSetPrefab;
    public Transform player;
    Vector3 pos;
    float offset = 6.0f;

    // Update is called once per frame
    void Update()
    {
        pos = transform.position;
        pos.z = player.position.z - offset;
        transform.position = pos;
    }

    void OnTriggerEnter(Collider other) {
        if (other.tag == "endTrigger" && !endTriggerFlag)
        {
            endTriggerFlag = true;
            createTrack(other);
        }
    }

    void OnTriggerExit(Collider other) {
        if(other.tag == "obstacle")
        {
            Destroy(other.gameObject);
        }
        else if (other.tag == "endTrigger")
        {
            if(endTriggerFlag == false)
            {
                endTriggerFlag = false;
                createTrack(other);
                Destroy(other.transform.root.gameObject);
            }
            else
            {
                Destroy(other.transform.root.gameObject);
                endTriggerFlag = false;
            }
        }
    }

    // create Track
    void createTrack(Collider other) {
        // The new set goes twice the parent's z scale ahead of the current root, e.g. root at z
        // 100 with scale z 50 places it at z 200.
        trackIndex = Random.Range(0, trackSetPrefab.Length);
        trackSet = other.transform.root;
        track = other.transform.parent.transform;
        newTrack = trackSet.position;
        trackHeight = track.localScale.z;
        newTrack.z = newTrack.z + trackHeight * 2;
        trackSetPrefab[trackIndex].position = newTrack;
        Instantiate(trackSetPrefab[trackIndex], trackSetPrefab[trackIndex].position, trackSetPrefab[trackIndex].rotation);
    }
}
