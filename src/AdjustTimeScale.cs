/*
 * Mouse-wheel scrolling raises or lowers the global time scale in 0.1 steps, keeps the physics
 * step at 0.02 times that scale, shows the rounded value in an attached text component if present,
 * and resets both on quit.
 */
using System;
using TMPro;
using UnityEngine;

public class AdjustTimeScale : MonoBehaviour
{
    TextMeshProUGUI textMesh;

    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            if (Time.timeScale < 1)
            {
                Time.timeScale += 0.1f;
            }
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
                textMesh.text = "Time Scale : " + System.Math.Round(Time.timeScale, 2);
        }
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            // Lowering stops once the scale is below 0.15, so the wheel bottoms out near 0.1 and
            // never reaches zero.
            if (Time.timeScale >= 0.15f)
            {
                Time.timeScale -= 0.1f;
            }
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            if (textMesh != null)
                textMesh.text = "Time Scale : " + System.Math.Round(Time.timeScale, 2);
        }
    }

    private void OnApplicationQuit()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02f;
    }
}
