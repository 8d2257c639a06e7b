using UnityEngine;

namespace Selvivo
{
    /// <summary>
    /// Spins this object continuously about one local axis at speed degrees per second.
    /// </summary>
    public class RotateRing : ModTool.Interface.ModBehaviour
    {
        public enum Axis { X, Y, Z };

        public float speed = 50f;
        public Axis axis = Axis.Y;
        public bool invertAxis = false;

        private Vector3 rotAxis;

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

            // Initial ring rotation angle = 0
            // A zero rotation leaves the starting orientation as it is.
            Rotate(0f);
        }

        /// <summary>
        /// Runs on the fixed step, so the spin rate does not depend on frame rate; 50 with a 0.02
        /// step turns 1 degree per call.
        /// </summary>
        void FixedUpdate()
        {
            // Rotation per time interval to rotation angle
            float newRotation = speed * Time.deltaTime;

            Rotate(newRotation);
        }

        private void Rotate(float angle)
        {
            transform.Rotate(rotAxis, angle, Space.Self);
        }
    }
}
