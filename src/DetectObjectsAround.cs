/*
 * Steers a transform toward a target point while pushing it away from nearby mesh colliders found
 * by raycasts. AdjustByObstacleDetection builds 18 direction vectors from the transform's axes in
 * GetHitList, casts each one from the candidate position through UpdateRaycasts, and sums a push
 * away from every accepted hit. It also reports a direction that none of the rays hit. The
 * Transform MoveTowards overloads take one speed-limited step toward the target, apply that push,
 * then take a second step toward the corrected point. The static MoveTowards and SpeedByDistance
 * instead scale speed by how far away the target is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public static class DetectObjectsAround
{
    /// <summary>
    /// Returns the six axis directions, then eight corner diagonals and four up/down-forward/back
    /// diagonals, all taken from the transform's current rotation. The diagonals are plain sums of
    /// unit axes and are not normalized, so their length is about 1.73 or 1.41. That larger length
    /// scales their push in AdjustByObstacleDetection and their distance in the escape-direction
    /// sort.
    /// </summary>
    private static List<HitInfo> GetHitList(Transform transform)
    {
        return new List<HitInfo>()
        {
            //up
            new HitInfo()
            {
                Direction = transform.up ,
                DirectionType = HitInfo.DirectionState.up
            } ,
            //down
            new HitInfo()
            {
                Direction = (transform.up * -1) ,
                DirectionType = HitInfo.DirectionState.down
            } ,
            //forward
            new HitInfo()
            {
                 Direction = transform.forward,
                DirectionType = HitInfo.DirectionState.forward
            } ,
             //backward
            new HitInfo()
            {
                Direction = (transform.forward * -1) ,
                DirectionType = HitInfo.DirectionState.back
            } ,
             //right
            new HitInfo()
            {
                Direction = transform.right ,
                DirectionType = HitInfo.DirectionState.right
            } ,
            //left
            new HitInfo()
            {
                Direction = (transform.right * (-1) ),
                DirectionType = HitInfo.DirectionState.left
            } ,
            //Up Right Forwards
            new HitInfo()
            {
                Direction = transform.up + transform.forward + transform.right,
                DirectionType = HitInfo.DirectionState.upRightForward
            } ,
            //Up Left Forwards
            new HitInfo()
            {
                Direction = transform.up + transform.forward + (transform.right * (-1) ),
                DirectionType = HitInfo.DirectionState.upLeftForward
            } ,
            //Down Right Forwards
            new HitInfo()
            {
                Direction = (transform.up * (-1) ) + transform.forward + transform.right,
                DirectionType = HitInfo.DirectionState.downRightForward
            } ,
            //Down Left Forwards
            new HitInfo()
            {
                Direction = (transform.up * (-1) ) + (transform.forward) + (transform.right * (-1) ),
                DirectionType = HitInfo.DirectionState.downLeftForward
            } ,
           //Up Right Backwards
            new HitInfo()
            {
                Direction = transform.up + (transform.forward * (-1) ) + transform.right,
                DirectionType = HitInfo.DirectionState.upRightBack
            } ,
            //Up Left Backwards
            new HitInfo()
            {
                Direction = transform.up + (transform.forward * (-1) ) + (transform.right * (-1) ),
                DirectionType = HitInfo.DirectionState.upLeftBack
            } ,
            //Down Right Backwards
            new HitInfo()
            {
                Direction = (transform.up * (-1) ) + (transform.forward * (-1) ) + transform.right,
                DirectionType = HitInfo.DirectionState.downRightBack
            } ,
            //Down Left Backwards
            new HitInfo()
            {
                Direction = (transform.up * (-1) ) + (transform.forward * (-1) ) + (transform.right * (-1) ),
                DirectionType = HitInfo.DirectionState.downLeftBack
            } ,
             //down Forward
            new HitInfo()
            {
                Direction = (transform.up * (-1) ) + transform.forward,
                DirectionType = HitInfo.DirectionState.downForward
            } ,
            //down backwards
            new HitInfo()
            {
                Direction = (transform.up * (-1) ) + (transform.forward * (-1) ),
                DirectionType = HitInfo.DirectionState.downBack
            } ,
             //up  Forwards
            new HitInfo()
            {
                Direction = transform.up  + transform.forward ,
                DirectionType = HitInfo.DirectionState.upForward
            } ,
            //up  backwards
            new HitInfo()
            {
                Direction = transform.up + (transform.forward * (-1) ) ,
                DirectionType = HitInfo.DirectionState.upBack
            }
        };
    }

    /// <summary>
    /// Casts one ray and returns a HitInfo only for an accepted MeshCollider hit; any other outcome
    /// returns null. The green debug line is visible only in the Scene view.
    /// </summary>
    private static HitInfo UpdateRaycasts(Vector3 pos, Vector3 dir, float dist, HitInfo.DirectionState dirType, params string[] ignoreTags)
    {
        RaycastHit hit;
        Debug.DrawRay(pos, dir * dist, Color.green);

        if (Physics.Raycast(pos, dir, out hit, dist))
        {
            if (hit.collider is MeshCollider)
            {
                // When ignoreTags is non-empty, a hit counts only if the collider tag contains
                // none of them as a case-insensitive substring. For example, with ignoreTags
                // {"Play"}, a tag "Player" is rejected.
                bool valid = ignoreTags != null && ignoreTags.Length > 0 && !ignoreTags.Any(t => hit.collider.tag.ToLower().Contains(t.ToLower()));

                if (valid == false)
                {
                    PhysicMaterial mat = (hit.collider as MeshCollider).material;

                    if (mat != null)
                    {
                        // This branch can only turn valid true when no ignoreTags were passed. In
                        // that case a hit counts only if its material name contains a word from
                        // _marterialList, so a material named "Grass_Mat" passes. With tags given,
                        // the result stays false.
                        valid = (ignoreTags == null || ignoreTags.Length == 0) && _marterialList.Any(m => mat.name.ToLower().Contains(m.ToLower()));
                    }
                }

                if (valid)
                {
                    return new HitInfo()
                    {
                        Direction = dir,
                        Object = hit.collider.gameObject,
                        HitPoint = hit.point,
                        DirectionType = dirType,
                        Distance = Vector3.Distance(pos, hit.point)
                    };
                }
            }
        }
        return null;
    }

    /// <summary>
    /// The step is speed times frame time, scaled by distance divided by distanceAtSpeed and
    /// optionally capped. For example, speed 10 and deltaTime 0.02 give a step of 0.2. A distance
    /// of 5 with distanceAtSpeed 10 gives x = 0.5, so the step is 0.1. A cap of 0.3 would not bind
    /// there, but at distance 8 (x = 0.8) it cuts x to 0.3. There is no lower bound, so the step
    /// shrinks toward zero near the destination.
    /// </summary>
    public static Vector3 MoveTowards(Vector3 current, Vector3 destination, float speed, float distanceAtSpeed, float? maxSpeedPercentage = null)
    {
        float step = speed * Extensions.deltaTimeScaled();

        float distance = Vector3.Distance(current, destination);
        float x = distance / distanceAtSpeed;
        if (maxSpeedPercentage != null)
        {
            if (maxSpeedPercentage != null && x > maxSpeedPercentage)
            {
                x = maxSpeedPercentage.Value;
            }
        }

        step *= (x);
        return Vector3.MoveTowards(current, destination, step);
    }

    /// <summary>
    /// Uses the same scaling as the static MoveTowards but without frame time. For example, speed 4
    /// with distance 3 and distanceAtSpeed 6 returns 2.
    /// </summary>
    public static float SpeedByDistance(this Transform transform, Vector3 followPosition, float speed, float distanceAtSpeed, float? maxSpeedPercentage)
    {
        float scaledSpeed = speed;

        float distance = Vector3.Distance(transform.position, followPosition);
        float x = distance / distanceAtSpeed;
        if (maxSpeedPercentage != null)
        {
            if (maxSpeedPercentage != null && x > maxSpeedPercentage)
            {
                x = maxSpeedPercentage.Value;
            }
        }

        scaledSpeed *= (x);
        return scaledSpeed;
    }

    /// <summary>
    /// Uses no escape offset (adjustmentDistance 0) and no direction filter, so all 18 rays are
    /// cast.
    /// </summary>
    public static void MoveTowards(this Transform transform, Vector3 followPosition, float distance, float speed, params string[] ignoreTags)
    {
        MoveTowards(transform, followPosition, distance, 0, speed, null, ignoreTags);
    }

    /// <summary>
    /// Casts only the listed directions, with no escape offset.
    /// </summary>
    public static void MoveTowards(this Transform transform, Vector3 followPosition, float distance, float speed, HitInfo.DirectionState[] directions, params string[] ignoreTags)
    {
        MoveTowards(transform, followPosition, distance, 0, speed, directions, ignoreTags);
    }

    /// <summary>
    /// Each call can move the transform by up to two speed*deltaTime steps: first toward
    /// followPosition, then toward the obstacle-corrected point. The rays start from the
    /// already-stepped position, not from the current one.
    /// </summary>
    public static void MoveTowards(this Transform transform, Vector3 followPosition, float distance, float adjustmentDistance, float speed, HitInfo.DirectionState[] directions, params string[] ignoreTags)
    {
        //Following closer if distance away from player.
        Vector3 followingPos = Vector3.MoveTowards(transform.position, followPosition, (speed) * Extensions.deltaTimeScaled());

        Vector3 adjustment = new Vector3();
        // The returned push moves away from hits. The out adjustment is a free direction, added
        // only after being scaled by adjustmentDistance, so it has no effect when
        // adjustmentDistance is 0.
        Vector3 adjustedPos = followingPos + transform.AdjustByObstacleDetection(followingPos, distance, out adjustment, directions, ignoreTags);

        if (adjustment != new Vector3())
        {
            adjustedPos += adjustment * adjustmentDistance;
        }

        // Limits the correction to one more step, so a large push is spread over several frames.
        followingPos = Vector3.MoveTowards(followingPos, adjustedPos, (speed) * Extensions.deltaTimeScaled());

        transform.position = followingPos;
    }

    /// <summary>
    /// Returns only the push and discards the escape direction.
    /// </summary>
    public static Vector3 AdjustByObstacleDetection(this Transform transform, Vector3 followPosition, float distance, HitInfo.DirectionState[] directions, params string[] ignoreTags)
    {
        Vector3 directionAdjustment;
        return AdjustByObstacleDetection(transform, followPosition, distance, out directionAdjustment, directions, ignoreTags);
    }

    public static Vector3 AdjustByObstacleDetection(this Transform transform, Vector3 followPosition, float distance,out Vector3 directionAdjustment, HitInfo.DirectionState[] directions, params string[] ignoreTags)
    {
        var toCheck = GetHitList(transform);

        List<HitInfo> directionsNotToCheckList = null;

        // A non-empty filter splits the list: the matching directions are cast, and the rest are
        // kept as escape candidates. A null or empty filter casts all 18.
        if (directions != null && directions.Length > 0)
        {
            directionsNotToCheckList = toCheck.Where(x => !directions.Contains(x.DirectionType)).ToList();
            toCheck = toCheck.Where(x => directions.Contains(x.DirectionType)).ToList();
        }

        List<HitInfo> ObjectCloseBy = new List<HitInfo>();


        //Object detected with in range
        toCheck.ForEach(h =>
        {
            HitInfo detected = UpdateRaycasts(followPosition, h.Direction, distance, h.DirectionType, ignoreTags);
            if (detected != null)
            {
                ObjectCloseBy.Add(detected);
            }
        });

        //Adjustment for vector 
        Vector3 adjustment = new Vector3();
        // Closer hits push harder. For example, with distance 2 and a forward hit at 0.5, the sum
        // gains forward * -1.5. A hit at exactly distance adds nothing.
        ObjectCloseBy.ForEach(h =>
        {
            adjustment += h.Direction * ((distance - h.Distance) * (-1));
        });

        // This is a unit vector from the transform to followPosition, or zero if the two points
        // coincide.
        Vector3 direction = transform.position.GetDirection(followPosition);
        if (directionsNotToCheckList != null)
        {
            // When there are hits and a filter, this picks the uncast direction nearest the
            // reverse of travel, which points back toward the transform. FirstOrDefault yields
            // zero if no candidates remain.
            directionAdjustment = ObjectCloseBy.Count > 0 ? 
                (
                from x in directionsNotToCheckList.Select(x => x.Direction).Except(ObjectCloseBy.Select(x => x.Direction))
                orderby Vector3.Distance(direction * (-1), x) 
                select x
                ).FirstOrDefault()
            : 
            new Vector3(0, 0, 0);
        }
        else
        {
            // Without a filter, this picks the unhit direction closest to the direction of travel.
            // If all 18 rays hit, the result is zero. If direction is zero, the unit-length axis
            // vectors sort first, and the stable ordering returns the earliest unhit one, starting
            // with up.
            directionAdjustment = ObjectCloseBy.Count > 0 ? 
                (
                from x in toCheck.Select(x=>x.Direction).Except(ObjectCloseBy.Select(x=>x.Direction))
                orderby Vector3.Distance(direction, x)
                select x
                ).FirstOrDefault()
                : 
                new Vector3(0, 0, 0);
        }
        return adjustment;
    }

    /// <summary>
    /// These are the words matched, case-insensitively and as substrings, against hit material
    /// names when no ignoreTags are given.
    /// </summary>
    private static List<string> _marterialList = new List<string>() { "fringe", "dirt", "grass", "green", "water", "sand","wood" };
    private static List<string> _tagList = new List<string>() { "tree", "water", "terrain", "green", "chop" };
}
