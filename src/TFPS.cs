/*
 * Measures frame rate and shows it on the tk2d text mesh on the same object, refreshed every
 * updateInterval seconds and coloured by speed. Each frame adds its instantaneous rate to a sum.
 * When the interval runs out, the mean of those rates is displayed and the counters reset.
 */
using UnityEngine;

public class TFPS : MonoBehaviour
{
    private float accum;
    private int frames;
    private float timeleft;
    private tk2dTextMesh textM;
    public float updateInterval = 0.5f;

    private void Start()
    {
        this.textM = base.GetComponent<tk2dTextMesh>();
        // Without the text mesh there is nowhere to write, so the component disables itself and
        // Update never runs.
        if (this.textM == null)
        {
            Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
            base.enabled = false;
        }
        else
        {
            this.timeleft = this.updateInterval;
        }
    }

    private void Update()
    {
        this.timeleft -= Time.deltaTime;
        // This sums per-frame rates scaled by timeScale, not frames over elapsed time. For
        // example, frames of 0.02 s and 0.04 s at timeScale 1 add 50 and 25, for a displayed mean
        // of 37.5.
        this.accum += Time.timeScale / Time.deltaTime;
        this.frames++;
        if (this.timeleft <= 0f)
        {
            float fps = this.accum / this.frames;
            this.textM.text = string.Format("FPS {0:F2}", fps);
            this.textM.Commit();
            // Below 10 shows red, 10 up to but not including 30 shows yellow, and 30 or more shows
            // green.
            if (fps < 10f)
            {
                this.textM.color = Color.red;
            }
            else if (fps < 30f)
            {
                this.textM.color = Color.yellow;
            }
            else
            {
                this.textM.color = Color.green;
            }
            this.timeleft = this.updateInterval;
            this.accum = 0f;
            this.frames = 0;
        }
    }
}
