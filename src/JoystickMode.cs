/// <summary>
/// Joystick placement mode, flexible or fixed, with fixed int values.
/// </summary>
public enum JoystickMode
{
	Flexible = 0,
	Fixed = 1
}
