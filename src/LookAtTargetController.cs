/*
 * Turns this object to face a target after each frame's movement, either by easing its rotation at
 * the damping rate or by snapping straight to it.
 */
using UnityEngine;

public class LookAtTargetController : MonoBehaviour {
    public Transform Target;
    public bool smooth = true;
    public float damping = 6.0f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void LateUpdate () {
        if (Target != null)
        {


            if (smooth)
            {
                var rotation = Quaternion.LookRotation(Target.position - transform.position);
                // A damping of 6 at 60 frames per second covers about a tenth of the remaining
                // angle each frame.
                transform.rotation = Quaternion.Slerp(transform.rotation, rotation,
                                                      Time.deltaTime * damping);
            }
            else
            {

                transform.LookAt(Target);
            }
        }
    }
}
