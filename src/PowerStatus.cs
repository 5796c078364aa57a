/*
 * Shows a timed fill bar. updateProgress activates the object and starts the timer, then Update
 * fills the image each frame in proportion to elapsed time and hides the object once it is full.
 */
using UnityEngine;
using UnityEngine.UI;

public class PowerStatus : MonoBehaviour
{
    public Image progress;
    private float timeDelay;
    private bool flag;
    private float timePro;
    
    // Update is called once per frame
    void Update()
    {
        if (flag)
        {
            timePro += Time.deltaTime;
            // With time 5, the fill is 0.5 after 2.5 s; Lerp clamps ratios above 1.
            progress.fillAmount = Mathf.Lerp(0, 1, timePro / timeDelay);
            Debug.Log(progress.fillAmount);
            if(progress.fillAmount >= 1.0f)
            {
                gameObject.SetActive(false);
                progress.fillAmount = 0.0f;
                flag = false;
            }
        }
    }

    public void updateProgress(float time)
    {
        gameObject.SetActive(true);
        flag = true;
        progress.fillAmount = 0.0f;
        timePro = 0.0f;

        timeDelay = time;
    }

}
