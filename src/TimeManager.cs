/*
 * Drives the aiming slow motion. SlowDown drops the time scale to 0.05 and shows the scope, then
 * Update ramps time back up until it reaches 0.7 or the player collides; at that point
 * resetTimeScale restores normal speed and the non-aiming UI.
 */
using UnityEngine;

// Slowmotion effect, when tap device to shoot
public class TimeManager : MonoBehaviour
{
    private float timeFactor = 0.05f;
    private float timeLength = 10f;
    private float timeDelay = 2.5f;

    private bool slowDownFlag = false, delayFlag = false;
    public PlayerControls player;
    public GameObject scope, bullets, scopeButton, learn3;

    // Update is called once per frame
    void Update()
    {
        
        if (player.collisionFlag)
        {
            resetTimeScale();
        }
        else if (slowDownFlag)
        {
            // Rises by 0.1 per unscaled second, so starting from 0.05 it reaches 0.7 in about 6.5
            // real seconds.
            Time.timeScale += (1.0f / timeLength * Time.unscaledDeltaTime);
            // Scales the physics step with time, so physics runs at the same real-time rate.
            Time.fixedDeltaTime = Time.timeScale * .02f;
            Time.timeScale = Mathf.Clamp01(Time.timeScale);

            if (Time.timeScale >= 0.7f)
            {
                resetTimeScale();
            }
        }

    }

    public void SlowDown()
    {
        if (!player.rocketFlag)
        {
            // The tutorial hint appears only the first time, tracked by the learn3 key.
            if (!(PlayerPrefs.HasKey("learn3")))
            {
                PlayerPrefs.SetInt("learn3", 1);
                learn3.SetActive(true);
            }
            slowDownFlag = true;
            CamControls.firstPersonFlag = true;
            bullets.SetActive(true);
            scope.SetActive(true);
            scopeButton.SetActive(false);
            Time.timeScale = timeFactor;
            Time.fixedDeltaTime = Time.timeScale * .02f;
        }
    }

    public void resetTimeScale()
    {
        learn3.SetActive(false);
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = Time.timeScale * .02f;
        CamControls.firstPersonFlag = false;
        CamControls.backFlag = true;
        scope.SetActive(false);
        bullets.SetActive(false);
        scopeButton.SetActive(true);
        slowDownFlag = false;
        player.slowMotion = false;
    }
}
