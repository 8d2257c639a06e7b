/*
 * Every five seconds of game time, logs the main camera's world and local positions, and skips the
 * log when there is no main camera.
 */
using UnityEngine;

public class CamPos : ModTool.Interface.ModBehaviour
{
    private float last_log;

    void Start()
    {
        last_log = Time.time;
    }

    void Update()
    {
        if (Time.time > last_log + 5f)
        {
            last_log = Time.time;

            Camera cam = Camera.main;
            if (cam)
            {
                Debug.Log("Cam Pos:" + cam.transform.position);
                Debug.Log("Cam Pos (local):" + cam.transform.localPosition);
            }
        }
    }
}
