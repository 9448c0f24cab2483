/*
 * Shows the frame rate by summing 1/unscaledDeltaTime over bufSize frames; the frame after that
 * writes the mean and resets the sum.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{

    public Text fpsText;

    private int bufSize = 30;
    private int frame;

    private float avgFps;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (frame < bufSize)
        {
            avgFps += 1.0f / Time.unscaledDeltaTime;
            frame++;
        }
        else
        {
            // Thirty frames at 1/60 s sum to 1800, which is shown as "60.00".
            fpsText.text = (avgFps / bufSize).ToString("00.00");
            frame = 0;
            avgFps = 0;
        }
    }
}
