/*
 * Eases the camera rig toward a target each physics step, matching the target's position and
 * horizontal heading while ignoring its pitch.
 */
using UnityEngine;

public class FollowTargetCamera : MonoBehaviour
{
    public Transform Target;

    public float PositionFolowForce = 5f;
    public float RotationFolowForce = 5f;

    public void AssignTarget(Transform target)
    {
        Target = target;
    }

    void FixedUpdate()
    {
        if (Target != null)
        {
            var norm = Vector3.forward;
            var targetForward = Target.rotation * Vector3.forward;
            // Flattening removes pitch. If the target points straight up, the flattened vector is
            // zero and the world-forward default is kept, which avoids calling LookRotation on a
            // zero vector.
            targetForward.y = 0f;
            if (targetForward.magnitude > 0f)
            {
                norm = (targetForward / targetForward.magnitude);
            }

            transform.position = Vector3.Lerp(transform.position, Target.position, PositionFolowForce* Time.deltaTime);
            transform.rotation = Quaternion.Slerp(
                transform.rotation,  Quaternion.LookRotation(norm), RotationFolowForce * Time.deltaTime);
        }
    }
}
