/*
 * Plays the Damage or Attack state on the object's own Animator.
 */
using UnityEngine;

public class Animation_Test : MonoBehaviour
{
    public void DamageAni()
    {
        GetComponent<Animator>().Play("Damage");
    }

    public void AttackAni()
    {
        GetComponent<Animator>().Play("Attack");
    }
}
