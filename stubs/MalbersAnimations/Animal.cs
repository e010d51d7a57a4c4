// Stand-in for the animal controller asset's Animal and AnimalAIControl (MalbersAnimations): no animator; plain state, and the AI walks straight to its target.
using UnityEngine;
using UnityEngine.Events;

namespace MalbersAnimations
{
    public class DamageValues
    {
    }

    public class TransformEvent : UnityEvent<Transform>
    {
    }

    public class Animal : MonoBehaviour
    {
        private int actionId;
        private int attackId;
        private bool jumping;
        private float stunTime;

        public int Loops { get; set; } = 1;
        public float Speed { private get; set; } = 1f;
        public bool Speed1 { private get; set; }
        public bool Speed2 { private get; set; }
        public bool Speed3 { get; set; }
        public UnityEvent OnAttack { get; } = new UnityEvent();

        public void SetAction(int actionID)
        {
            actionId = actionID;
        }

        // An attack with no number raises OnAttack.
        public void SetAttack()
        {
            attackId = 0;
            OnAttack.Invoke();
        }

        public void SetAttack(int attackID)
        {
            attackId = attackID;
        }

        public void SetJump()
        {
            jumping = true;
        }

        public void SetStun(float time)
        {
            stunTime = time;
        }
    }

    public class AnimalAIControl : MonoBehaviour
    {
        // Units per second, a plain walking pace.
        private const float MoveSpeed = 2f;

        private Transform target;
        private bool arrived;

        public TransformEvent OnTargetArrived { get; } = new TransformEvent();

        // A new target restarts the walk; the same target again changes nothing; null stops.
        public void SetTarget(Transform target)
        {
            if (target != this.target)
            {
                this.target = target;
                arrived = false;
            }
        }

        private void Update()
        {
            if (target == null || arrived)
            {
                return;
            }
            transform.position = Vector3.MoveTowards(transform.position, target.position, MoveSpeed * Time.deltaTime);
            if (transform.position == target.position)
            {
                arrived = true;
                OnTargetArrived.Invoke(target);
            }
        }
    }
}
