/*
 * Mirrors this component's enable and disable events onto target, switching it on and off together
 * with this component.
 */
using UnityEngine;

public class SetActiveOnActivate : MonoBehaviour 
{
	public GameObject target;
	
	void OnDisable()
	{
		if (target != null) {
			target.SetActive (false);
		}
	}	
	
	void OnEnable()
	{		
		if (target != null) {
			target.SetActive (true);
		}
	}
}
