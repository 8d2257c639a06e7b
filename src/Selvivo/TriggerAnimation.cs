/*
 * Fires the configured Animator trigger whenever any collider enters this object's trigger, using
 * the name hashed once at Start. An empty name turns the firing off.
 */
using UnityEngine;

namespace Selvivo
{
    public class TriggerAnimation : ModTool.Interface.ModBehaviour
    {
        [Tooltip("Animator that is set up to play the animation.")]
        public Animator animator;
        
        public string triggerName;

        private int triggerId;

        void Start()
        {
            triggerId = Animator.StringToHash(triggerName);
        }

        void OnTriggerEnter(Collider col)
        {
            if (triggerName.Length == 0)
                return;

            animator.SetTrigger(triggerId);
        }
    }
}
