/*
 * Moves the root object of anything that enters this trigger to the target's position and
 * rotation.
 */
using UnityEngine;

namespace Selvivo
{
    public class Teleporter : ModTool.Interface.ModBehaviour
    {
        public Transform target;
        
        void OnTriggerEnter(Collider col)
        {
            Transform root = col.transform.root;
            if (!root)
                return;

            // Set new transform
            root.position = target.position;
            root.rotation = target.rotation;

            // Set ball speed to 0
            var rb = root.GetComponent<Rigidbody>();
            if (rb)
            {
                // Clearing both velocities stops the object from carrying its old momentum out of
                // the new position.
                rb.velocity = Vector3.zero;
                rb.angularVelocity = Vector3.zero;
            }

            Debug.Log("Object teleported.");
        }
    }
}
