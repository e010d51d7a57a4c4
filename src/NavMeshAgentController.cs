/*
 * Each frame after other updates, steps the NavMesh agent toward a target and manages the shared
 * camera follow spot held on FireController. With no target, the agent stops and may clear that
 * spot. With a target, it sets the destination and, while nothing is captured or chopped, picks a
 * random entry from CameraPositions as the spot.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using System.Collections.Generic;

public class NavMeshAgentController : MonoBehaviour
{
    public Transform target;
    private NavMeshAgent agent;
    public List<Transform> CameraPositions = new List<Transform>();

    /// <summary>
    /// LateUpdate assumes the agent component was cached here.
    /// </summary>
    void Start() => agent = GetComponent<NavMeshAgent>();

    void LateUpdate()
	{
        FireController fireController = FireController.Instance;
		if(target.IsNullOrEmpty())
		{
            agent.isStopped = true;
            if (fireController != null && !fireController.CapturedFollowPosition.IsNullOrEmpty() && !fireController.IsCaptured)
			{
                // The spot is kept while it is associated with a BirdObstacle or
                // FoxObstacleController.
                bool releaseSpot = fireController.CapturedFollowPosition.gameObject.GetComponentAssociated<BirdObstacle>().IsNullOrEmpty() && fireController.CapturedFollowPosition.gameObject.GetComponentAssociated<FoxObstacleController>().IsNullOrEmpty();
				if (releaseSpot)
				{
                    var nav = fireController.CapturedFollowPosition.gameObject.GetComponentAssociated<NavMeshAgentController>();
					if(!nav.IsNullOrEmpty())
					{
                        var nInstanceId = nav.gameObject.GetInstanceID();
                        var aInstanceId = agent.gameObject.GetInstanceID();
                        Extensions.Log("NavMeshAgentController compare: {0} == {1} = {2}", nInstanceId, aInstanceId, nInstanceId == aInstanceId);
                        // A spot tied to another agent stays set, so only the agent that owns it
                        // clears it.
                        releaseSpot = nInstanceId == aInstanceId;
                    }
                }
				if (releaseSpot)
				{
                    fireController.CapturedFollowPosition = null; 
				}
            }
            return;
		}

		if (agent.isStopped)
		{
			agent.isStopped = false;
		}
		agent.SetDestination(target.position);

		if (CameraPositions != null && fireController != null && fireController.CapturedFollowPosition.IsNullOrEmpty() && !fireController.IsCaptured && !fireController.hasChopped)
		{
            // Sorting by fresh Guids shuffles the list; an empty list gives null, which the next
            // check rejects.
            var position = CameraPositions.OrderBy((x) => System.Guid.NewGuid()).FirstOrDefault();
			if (!position.IsNullOrEmpty() && fireController != null)
			{
				fireController.CapturedFollowPosition = position;
			}
		}
		else if (fireController != null && fireController.CapturedFollowPosition != null && !fireController.IsCaptured && fireController.hasChopped)
		{
			// Once chopping has happened, the follow spot is cleared.
			fireController.CapturedFollowPosition = null;
		}
	}
}
