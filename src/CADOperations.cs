/*
 * Line-of-sight helpers ask the physics engine which collider lies between a transform and a
 * target, returning the struck transform or null and drawing debug lines in the Scene view. The
 * public counters and lists hold shared CAD state, but no method here reads or writes them. The
 * profile components create a fresh instance only to call See.
 */
using System.Collections.Generic;
using UnityEngine;
public class CADOperations
{
    public int totalWBs;
    public int loadedWBs;
    public int nowWB;

    public List<CADSeries> series;
    public List<Transform> Vertices;
    public List<Transform> Extras;

    public List<Lines3D> lines3D;
    public List<Lines2D> lines2D;

    public JsonData jsData;

    /// <summary>
    /// Linecast returns the first collider on the segment from point to target. A hit on the
    /// target's own collider returns the target itself, so callers compare the result to tell a
    /// clear view from a blocked one. The line is drawn only when something is hit.
    /// </summary>
    public Transform See(Transform point, Transform target)
    {
        Vector3 p1 = point.position;
        Vector3 p2 = target.position;
        RaycastHit hit;
        if (Physics.Linecast(p1, p2, out hit))
        {
            Debug.DrawLine(p1, p2, Color.white);
            return hit.transform;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same test as the transform overload, but against a world-space position, so there is no
    /// target collider that could count as the hit.
    /// </summary>
    public Transform See(Transform point, Vector3 target)
    {
        Vector3 p1 = point.position;
        Vector3 p2 = target;
        RaycastHit hit;
        if (Physics.Linecast(p1, p2, out hit))
        {
            Debug.DrawLine(p1, p2, Color.white);
            return hit.transform;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Unlike See, this casts a ray from point through target, limited to 1000 units, so it can
    /// report colliders beyond the target. A target equal to point gives a zero direction.
    /// </summary>
    public Transform SeeCast(Transform point, Vector3 target)
    {
        Vector3 dir = target - point.position;
        Ray ray = new Ray(point.position, dir);
        RaycastHit hit;

        if (Physics.Raycast(ray, out hit,1000))
        {
            Debug.DrawRay(ray.origin, ray.direction * 1000, Color.white);
            return hit.transform;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Colour code for debugging: red when the first hit has the target's name, white when
    /// something else is hit first, and cyan when nothing is hit.
    /// </summary>
    public Transform TestSee(Transform point, Transform target)
    {
        Vector3 p1 = point.position;
        Vector3 p2 = target.position;
        RaycastHit hit;
        if (Physics.Linecast(p1, p2, out hit))
        {

            if (hit.transform.name == target.name)
            {
                Debug.DrawLine(p1, p2, Color.red);
            }
            else
            {
                Debug.DrawLine(p1, p2, Color.white);
            }
            return hit.transform;
        }
        else
        {
            Debug.DrawLine(p1, p2, Color.cyan);
            return null;
        }
    }
}
