/*
 * Fires a named Animator trigger once, waitBeforeStart seconds after Start, then disables itself.
 * Without an animator the script disables itself at Start and never fires.
 */
using UnityEngine;

namespace Selvivo
{
    public class StartLidAnim : ModTool.Interface.ModBehaviour
    {
        public Animator animator;

        [Tooltip("Name of Animation Trigger")]
        public string triggerName;

        [Tooltip("Seconds")]
        public float waitBeforeStart = 3f;

        private int triggerId;
        private float startAfter;

        void Start()
        {
            startAfter = Time.time + waitBeforeStart;

            if (!animator)
                enabled = false;

            // Hashes the name once, so Update can pass the integer id instead of the string.
            triggerId = Animator.StringToHash(triggerName);
        }

        void Update()
        {
            if (Time.time > startAfter)
            {
                if (animator)
                {
                    animator.SetTrigger(triggerId);
                }

                enabled = false;
            }
        }
    }
}
