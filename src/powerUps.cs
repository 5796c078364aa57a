/*
 * Holds a power-up's duration, description, name, level and prices as private auto-properties.
 */
using UnityEngine;

public class powerUps : MonoBehaviour
{
    private float powerUpDuration { get; set; }
    private string powerUpDesc { get; set; }
    private string powerUpName { get; set; }
    private int powerUpLvl { get; set; }
    private int powerUpMoney { get; set; }
    private int powerUpCash { get; set; }
}
