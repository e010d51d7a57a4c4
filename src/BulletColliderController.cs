/*
 * Turns the bullet's Unity collision callbacks into CollidingObject records and passes them to the
 * onBulletHitEnter and onBulletHitExit subscribers, leaving out contacts with Bullet-tagged
 * objects. It also tracks whether the bullet touches Water-tagged colliders, and the contact count
 * from the latest stay event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BulletColliderController : MonoBehaviour
{
	public Action<IEnumerable<CollidingObject>> onBulletHitEnter;
	public Action<IEnumerable<CollidingObject>> onBulletHitExit;
	public List<GameObject> collidingIds = new List<GameObject>();
	public int ContactCount;
	public bool isInWater;

	private void OnCollisionEnter(Collision collision)
	{
		// Set by a water hit and cleared only when the bullet leaves the water.
		isInWater |= collision.contacts.Any(x => x.otherCollider.tag == "Water");
		// The query is lazy, so Count below and every enumeration by a handler rebuild fresh
		// CollidingObject records from the contacts.
		IEnumerable<CollidingObject> collided = collision.contacts.Select(x =>
		{
			return new CollidingObject()
			{
				gameObject = gameObject,
				hitGameObject = x.otherCollider.gameObject,
				closestPointOnBounds = x.thisCollider.ClosestPointOnBounds(x.point),
				contactNormal = x.normal,
				contactPoint = x.point,
				relativeVelocity = collision.relativeVelocity
			};
		})
			.Where(x => x.hitGameObject.tag != "Bullet");
		// Enter is raised only when at least one non-bullet contact remains.
		if (onBulletHitEnter != null && collided.Count() > 0)
		{
			onBulletHitEnter(collided);
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		isInWater &= !collision.contacts.Any(x => x.otherCollider.tag == "Water");
		IEnumerable<CollidingObject> collided = collision.contacts.Select(x =>
		{
			return new CollidingObject()
			{
				gameObject = gameObject,
				hitGameObject = x.otherCollider.gameObject,
				closestPointOnBounds = x.thisCollider.ClosestPointOnBounds(x.point),
				contactNormal = x.normal,
				contactPoint = x.point,
				relativeVelocity = collision.relativeVelocity
			};
		})
			.Where(x => x.hitGameObject.tag != "Bullet");
		// Unlike enter, exit is raised even when the filtered sequence is empty.
		if (onBulletHitExit != null)
		{
			onBulletHitExit(collided);
		}

	}

	private void OnCollisionStay(Collision collisionInfo)
	{
		// Each stay callback overwrites this value, so with several touching colliders it holds
		// only the last one's count.
		ContactCount = collisionInfo.contacts.Count();
	}
}
