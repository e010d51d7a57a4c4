/*
 * Walks this object through targetPositions in order at Speed, returning to the first entry after
 * reaching the last; null entries are skipped.
 */
using UnityEngine;
using System.Linq;

public class MoveObject : MonoBehaviour
{
		public System.Collections.Generic.List<Transform> targetPositions;
		public float Speed = 5f;
		public bool Enabled = true;

		private int currentTargetPosition = 0;
		

		void LateUpdate ()
		{
				if (!Enabled) {
						return;
				}

				try {
					// Nulls are dropped afresh every frame, so currentTargetPosition indexes the
					// filtered list. If targetPositions itself is null, Where throws and the catch
					// below logs it with the object's name.
					var targets = targetPositions.Where(x=>x != null).ToList();
					
					if (targets.Count == 0) {
							return;
					}

					if (currentTargetPosition >= targets.Count) {
						currentTargetPosition = 0;
					}

					float step = Speed * Extensions.deltaTimeScaled();

					transform.position = Vector3.MoveTowards (transform.position, targets [currentTargetPosition].position, step);
					if (transform.position == targets [currentTargetPosition].position) {
						currentTargetPosition++;
						if (currentTargetPosition >= targets.Count) {
							currentTargetPosition = 0;
						}
					}
		
				} catch(System.Exception ex) {
					Debug.LogError(string.Format("{0} - {1}",transform.name,ex));
				}
		}
}
