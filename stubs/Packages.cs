// Stand-ins for the outside packages that the game's scripts call (DOTween, TextFx, Simple Waypoint
// System, the minimap kit, the on-screen joystick and the rope's attachment): small working
// replacements with only the members that the scripts use.
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    // Only imported by the scripts, never called; the namespace needs one type to exist.
    internal static class Imported
    {
    }
}

namespace TextFx
{
    /// <summary>An animated text; nothing is drawn, so the animation has nothing to show.</summary>
    public class TextFxUGUI : Text
    {
        public TextFxAnimationManager AnimationManager = new TextFxAnimationManager();

        public void SetText(string value) => text = value;
    }

    public class TextFxAnimationManager
    {
        public int playingAnimation = -1;

        public void PlayAnimation(int animationIndex, int delay) => playingAnimation = animationIndex;
    }
}

namespace SWS
{
    /// <summary>Moves its object along its forward at speed units a second while started.</summary>
    public class splineMove : MonoBehaviour
    {
        public float speed = 10f;
        public bool moving;

        public void StartMove() => moving = true;

        public void Stop() => moving = false;

        void Update()
        {
            if (moving) transform.position = transform.position + transform.forward * speed * Time.deltaTime;
        }
    }
}

/// <summary>The minimap: its camera stays above its target.</summary>
public class bl_MiniMap : MonoBehaviour
{
    public GameObject Target;
    public float Height = 100f;

    public void SetTarget(GameObject target) => Target = target;

    void LateUpdate()
    {
        if (Target) transform.position = Target.transform.position + Vector3.up * Height;
    }
}

/// <summary>The on-screen joystick: from -1 to 1 on each axis, zero when released; the player's touch sets it.</summary>
public class SimpleTouchController : MonoBehaviour
{
    Vector2 touch;

    public Vector2 GetTouchPosition
    {
        get => touch;
        set => touch = new Vector2(Mathf.Clamp(value.x, -1f, 1f), Mathf.Clamp(value.y, -1f, 1f));
    }
}

/// <summary>Carries its children; RemoveObject lets them go, and they fall.</summary>
public class Attachment : MonoBehaviour
{
    public void RemoveObject()
    {
        while (transform.childCount > 0)
        {
            var carried = transform.GetChild(0);
            carried.parent = null;
            var body = carried.GetComponent<Rigidbody>();
            if (body != null)
            {
                body.isKinematic = false;
                body.useGravity = true;
            }
        }
    }
}
