/*
 * Paces frames to a fixed real-time schedule; vSync is turned off and the frame cap is raised so
 * only the coroutine below limits the rate.
 */
using System.Threading;
using UnityEngine;

/// <summary>
/// Holds the frame rate at Rate frames per second by sleeping and then waiting
/// until the next frame time at the end of each frame.
/// </summary>
public class TestFrames : MonoBehaviour
{
    public float Rate = 50.0f; // frame per second
    float currentFrameTime;
    void Start()
    {
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 9999;

        currentFrameTime = Time.realtimeSinceStartup;
        StartCoroutine(WaitForNextFrame());
    }

    System.Collections.IEnumerator WaitForNextFrame()
    {
        while (true)
        {
            yield return new WaitForEndOfFrame();
            // Targets advance from the previous target, not from now, so with Rate 50 they fall
            // every 0.02 s and one late frame does not shift later ones. The sleep stops 10 ms
            // short, and the spin loop waits out the rest.
            currentFrameTime += 1.0f / Rate;
            var t = Time.realtimeSinceStartup;
            var sleepTime = currentFrameTime - t - 0.01f;
            if (sleepTime > 0)
                Thread.Sleep((int)(sleepTime * 1000));
            while (t < currentFrameTime)
            {
                t = Time.realtimeSinceStartup;
            }
            print((int)t);
        }
    }
}
