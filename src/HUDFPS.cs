using UnityEngine;

/// <summary>
/// Attach to the UI elements to show current FPS.
/// </summary>

public class HUDFPS : MonoBehaviour
{
    public float updateInterval = 0.5F;
    private float accum = 0; // FPS accumulated over the interval
    private int frames = 0; // Frames drawn over the interval
    private float timeleft; // Left time for current interval

    void Start()
    {
        if (!guiText)
        {
            enabled = false;
            return;
        }
        timeleft = updateInterval;
    }

    void Update()
    {
        timeleft -= Time.deltaTime;
        // Sums timeScale-weighted per-frame rates. Example: 30 frames of 1/60 s at timeScale 1 add
        // up to 1800, so fps is 60.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        // Interval ended - update GUI text and start new interval
        if (timeleft <= 0.0)
        {
            // display two fractional digits (f2 format)
            float fps = accum / frames;
            string format = System.String.Format("{0:F2} FPS", fps);
            guiText.text = format;

            // Below 10 shows red, 10 up to 30 yellow, and 30 or more green.
            if (fps < 10)
                guiText.material.color = Color.red;
            else
                if (fps < 30)
                    guiText.material.color = Color.yellow;
                else
                    guiText.material.color = Color.green;
            // Resets all three counters so each reading covers only one interval.
            timeleft = updateInterval;
            accum = 0;
            frames = 0;
        }
    }
}
