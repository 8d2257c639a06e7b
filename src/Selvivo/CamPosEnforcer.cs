/*
 * Pins the main camera to this object's position and rotation every frame. After disableAfter
 * seconds it turns the script off and deactivates its GameObject.
 */
using UnityEngine;

namespace Selvivo
{
    public class CamPosEnforcer : ModTool.Interface.ModBehaviour
    {
        [Tooltip("Seconds until disabling this script")]
        public float disableAfter = 5f;
        
        private float disable_time;

        void Start()
        {
            disable_time = Time.time + disableAfter;
        }

        void Update()
        {
            if (Time.time > disable_time)
            {
                enabled = false;
                gameObject.SetActive(false);
            }

            // Runs even in the frame that deactivates the object, so the camera gets one final
            // copy of this pose.
            SetCamPos();
        }

        private void SetCamPos()
        {
            if (!Camera.main)
                return;

            Camera cam = Camera.main;

            cam.transform.position = transform.position;
            cam.transform.rotation = transform.rotation;
        }
    }
}
