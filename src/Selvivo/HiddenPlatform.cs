/*
 * Fades a platform's mesh in while any nearby object's root is inside its trigger, and fades it
 * out when none are. Trigger events add and remove roots in a table keyed by hash code. A queue of
 * the same keys lets a periodic cleanup in Update drop entries whose transform is gone or has
 * moved beyond maxDistance. Alpha moves by a fixed step per frame between minAlpha and maxAlpha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selvivo
{
    public class HiddenPlatform : ModTool.Interface.ModBehaviour
    {
        private MeshRenderer meshRenderer;
        private float curDist;

        [Tooltip("Max alpha value of visible platform")]
        [Range(0f, 1f)]
        public float maxAlpha = 0.8f;

        [Range(0f, 1f)]
        public float minAlpha = 0f;

        [Tooltip("Max distance of an object to this one")]
        [Range(0f, 500f)]
        public float maxDistance = 10f;

        [Tooltip("How fast to make platform visible")]
        public float showSpeed = 0.1f;

        private float removeInterval = 3f;
        private float curAlpha = 0f;
        private float nextRemove = 0f;
        /// <summary>
        /// Maps a root transform's hash code to that transform; a non-zero count makes the platform
        /// fade in, and an empty table makes it fade out.
        /// </summary>
        private Hashtable cols = new Hashtable();
        /// <summary>
        /// Keys waiting for the cleanup check; keys already removed from cols are discarded when
        /// dequeued.
        /// </summary>
        private Queue remover = new Queue();

        void Start()
        {
            meshRenderer = GetComponent<MeshRenderer>();
            if (!meshRenderer)
            {
                Debug.LogError("Could not find MeshRenderer component!", this);
                enabled = false;
            }

            nextRemove = Time.time;
        }

        void Update()
        {
            // Show platform
            if (cols.Count > 0 && curAlpha < maxAlpha)
            {
                // The step is per frame, not per second: with showSpeed 0.1 and maxAlpha 0.8,
                // alpha goes 0, 0.1, 0.2 and so on, reaching 0.8 after eight frames.
                float val = curAlpha + showSpeed;
                if (val > maxAlpha)
                    val = maxAlpha;

                curAlpha = val;
                SetAlpha(curAlpha);
            }

            // Hide platform
            else if (cols.Count < 1 && curAlpha > minAlpha)
            {
                float val = curAlpha - showSpeed;
                if (val < minAlpha)
                    val = minAlpha;

                curAlpha = val;
                SetAlpha(curAlpha);
            }

            // Cleanup hash table / remove objects
            if (Time.time > nextRemove)
            {
                nextRemove = Time.time + removeInterval;

                List<int> remove_list = new List<int>();

                // Each run checks queued keys until it finds one that is still valid and near,
                // re-queues it at the back and stops. So at most one live entry is confirmed per
                // interval, while stale or distant ones ahead of it are dropped in the same run.
                while (remover.Count > 0)
                {
                    int key = (int)remover.Dequeue();

                    // Key does not exist anymore
                    if (!cols.ContainsKey(key))
                        continue;

                    Transform t = cols[key] as Transform;

                    // Invalid object registered
                    if (!t)
                    {
                        remove_list.Add(key);
                        continue;
                    }

                    // Object is too far away
                    float dist = (t.position - transform.position).magnitude;
                    if (dist > maxDistance)
                    {
                        remove_list.Add(key);
                        continue;
                    }

                    // Keep object, as it could be removed later
                    remover.Enqueue(key);

                    // Limit to one check per run
                    break;
                }

                foreach (int key in remove_list)
                {
                    cols.Remove(key);
                    Debug.Log("[Cleanup] Removed object: " + key);
                }

                Debug.Log("Remover count: " + remover.Count);
            }
        }

#pragma warning disable CS0114
        /// <summary>
        /// Writes through material, which Unity gives each renderer as its own instance, so other
        /// objects sharing the material keep their alpha.
        /// </summary>
        private void SetAlpha(float a)
        {
            Color c = meshRenderer.material.color;
            c.a = a;
            meshRenderer.material.color = c;
        }

        private void OnTriggerEnter(Collider col)
        {
            Transform root = col.transform.root;
            if (!root)
                return;

            int hash = root.GetHashCode();

            // Ignores a root that is already registered, so several colliders on one object add it
            // only once.
            if (cols.Contains(hash))
                return;

            // Check distance
            float dist = (root.position - transform.position).magnitude;
            if (dist > maxDistance)
                return;

            cols.Add(hash, root);
            remover.Enqueue(hash);
            Debug.Log("Added object: " + hash);
        }

        private void OnTriggerExit(Collider col)
        {
            // Uses the root's hash even when a child collider exited, matching the key
            // OnTriggerEnter stored.
            int hash = col.transform.root.GetHashCode();
            if (cols.Contains(hash))
            {
                cols.Remove(hash);
                Debug.Log("Removed object: " + hash);
            }
        }
    }
}
