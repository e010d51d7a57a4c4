using UnityEngine;

namespace MalbersAnimations.Utilities
{
	/// <summary>
	/// Pairs a physic material with a set of audio clips; as a serializable class it can be edited
	/// in the inspector.
	/// </summary>
	[System.Serializable]
	public class MaterialSound 
	{
		public AudioClip[] Sounds;
		public PhysicMaterial material;
	}
} 
