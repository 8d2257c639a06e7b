/*
 * Fades a platform's mesh in while something touches its trigger, and fades it out after it
 * leaves. Enter and stay events set triggered and push a deadline waitAfterExit seconds ahead.
 * Exit only pushes the deadline, and Update clears triggered once the deadline passes. Alpha
 * changes by showSpeed per second, clamped between minAlpha and maxAlpha.
 */
using UnityEngine;

namespace Selvivo
{
    public class HiddenPlatformEasy : ModTool.Interface.ModBehaviour
    {
        private MeshRenderer meshRenderer;

        [Tooltip("Max alpha value of visible platform")]
        [Range(0f, 1f)]
        public float maxAlpha = 0.8f;

        [Range(0f, 1f)]
        public float minAlpha = 0f;

        [Tooltip("Seconds to wait after a collider exit the trigger before fading")]
        [Range(0f, 60f)]
        public float waitAfterExit = 2f;

        [Tooltip("How fast to make platform visible")]
        public float showSpeed = 1f;

        private float curAlpha = 0f;
        private bool triggered = false;
        private float nextTriggerChange = 0f;

        void Start()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            if (!meshRenderer)
            {
                Debug.LogError("Could not find MeshRenderer component!", this);
                enabled = false;
                return;
            }

            // Starts from the material's current alpha, so the first fade continues from there
            // instead of jumping.
            curAlpha = meshRenderer.material.color.a;
        }

        void Update()
        {

            // Checked before the fade, so a deadline that has just passed takes effect in the same
            // frame. If no further enter or stay event arrives, triggered ends waitAfterExit
            // seconds after the last one, even while an object is still inside.
            if (Time.time > nextTriggerChange)
                triggered = false;

            // Show platform
            if (triggered && curAlpha < maxAlpha)
            {
                // Scaled by frame time: with showSpeed 1, minAlpha 0 and maxAlpha 0.8, a hidden
                // platform becomes fully shown in 0.8 seconds.
                float val = curAlpha + showSpeed * Time.deltaTime;
                if (val > maxAlpha)
                    val = maxAlpha;

                curAlpha = val;
                SetAlpha(curAlpha);
            }

            // Hide platform
            else if (!triggered && curAlpha > minAlpha)
            {
                float val = curAlpha - showSpeed * Time.deltaTime;
                if (val < minAlpha)
                    val = minAlpha;

                curAlpha = val;
                SetAlpha(curAlpha);
            }
        }

#pragma warning disable CS0114
        private void SetAlpha(float a)
        {
            Color c = meshRenderer.material.color;
            c.a = a;
            meshRenderer.material.color = c;
        }

        private void OnTriggerEnter(Collider col)
        {
            triggered = true;
            nextTriggerChange = Time.time + waitAfterExit;
        }

        private void OnTriggerStay(Collider col)
        {
            // ReSharper disable once InvalidXmlDocComment
            /// OnTriggerStay does not seem to work with
            /// the player collider, only OnTriggerExit.
            /// Setting the next trigger change here, just in case.

            triggered = true;
            nextTriggerChange = Time.time + waitAfterExit;
        }

        private void OnTriggerExit(Collider col)
        {
            nextTriggerChange = Time.time + waitAfterExit;
        }
    }
}
