/// <summary>
/// The keys that reach HelicopterController.OnKeyPressed. The order matches the keyCodes arrays of
/// ControlPanel and canvas_handler, whose FixedUpdate casts each index straight to this enum.
/// </summary>
public enum PressedKeyCode
{
    SpeedUpPressed,
    SpeedDownPressed,
    ForwardPressed,
    BackPressed,
    LeftPressed,
    RightPressed,
    TurnLeftPressed,
    TurnRightPressed
}
