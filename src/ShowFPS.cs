/*
 * Shows a smoothed frame rate in a UI Text every frame, rounded up.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowFPS : MonoBehaviour
{
    public Text fpsText;
    public float deltaTime = 0.0f;

    private void Update()
    {
        // Exponential moving average: each frame moves the value 10% of the way toward the latest
        // frame time.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
        float fps = 1.0f / deltaTime;
        fpsText.text = Mathf.Ceil(fps).ToString();
    }
}
