/*
 * Spins the object with mouse drags over its collider, can snap its rotation back to identity, and
 * destroys any coin-tagged collider it touches.
 */
using UnityEngine;

public class PlayerDemo : MonoBehaviour
{
    private float rotateSpeed = 200f;

    void OnMouseDrag()
    {
        // An axis reading of 1 gives 200 × Deg2Rad ≈ 3.49 as the angle passed to Rotate.
        var hor = Input.GetAxis("Mouse X") * rotateSpeed * Mathf.Deg2Rad;
        var ver = Input.GetAxis("Mouse Y") * rotateSpeed * Mathf.Deg2Rad;
        transform.Rotate(Vector3.up, -hor);
        transform.Rotate(Vector3.right, ver);
    }

    public void ResetPos()
    {
        transform.rotation = Quaternion.identity;
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "coin")
        {
            Destroy(other.gameObject);
        }
    }
}
