/*
 * After waitBeforeStart seconds, turns this object about one of its local axes at speed degrees
 * per second until the total turn equals angle, then logs and disables itself. Start resolves the
 * axis and its direction and clamps a negative angle to zero. FixedUpdate then adds one physics
 * step of rotation at a time.
 */
using UnityEngine;

namespace Selvivo
{
    public class OpenRotation : ModTool.Interface.ModBehaviour
    {
        public enum Axis { X, Y, Z };

        private Vector3 rotAxis;
        private float rotation;
        private float startTime;

        public float speed = 50f;
        public float angle = 90f;
        public float waitBeforeStart = 3f;
        public Axis axis = Axis.Y;
        public bool invertAxis = false;

        void Start()
        {
            // Evaluate rotation axis
            rotAxis = Vector3.zero;
            switch (axis)
            {
                case Axis.X:
                    rotAxis = Vector3.right;
                    break;
                case Axis.Y:
                    rotAxis = Vector3.up;
                    break;
                default:
                    rotAxis = Vector3.forward;
                    break;
            }

            if (invertAxis)
                rotAxis *= -1f;

            // Set start parameter
            if (angle < 0f)
            {
                angle = 0f;
            }
            rotation = 0f;
            startTime = Time.time + waitBeforeStart;
        }

        void FixedUpdate()
        {
            // Before start
            if (Time.time <= startTime)
                return;

            // Rotational speed to rotation angle
            float newRotation = speed * Time.deltaTime;

            // Until final rotation angle is reached
            if (rotation < angle)
            {
                // Clips the last step to what remains: with angle 90 and 85 degrees already
                // turned, a 10-degree step becomes 5.
                if (rotation + newRotation > angle)
                {
                    newRotation = angle - rotation;
                    rotation = angle;
                }

                // Keeps a negative speed from turning the object backwards.
                if (newRotation < 0f)
                    newRotation = 0f;

                Rotate(newRotation);
                rotation += newRotation;
            }
            else
            {
                // Reached once the turned total is at least angle, which happens on the first step
                // when angle is zero.
                Debug.Log("Lid opened.");
                enabled = false;
            }
        }

        private void Rotate(float angle)
        {
            transform.Rotate(rotAxis, angle, Space.Self);
        }
    }
}
