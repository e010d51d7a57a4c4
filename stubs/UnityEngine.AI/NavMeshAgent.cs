// Stand-in for the Unity engine's NavMeshAgent: no navigation mesh; the agent moves straight toward its destination.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        // Unity's default agent speed, in units per second.
        private const float Speed = 3.5f;

        private Vector3? destination;

        public bool isStopped { get; set; }

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            return true;
        }

        private void Update()
        {
            if (!isStopped && destination.HasValue)
            {
                transform.position = Vector3.MoveTowards(transform.position, destination.Value, Speed * Time.deltaTime);
            }
        }
    }
}
