/// <summary>
/// The kinds of input button the game tells apart.
/// </summary>
public enum ButtonType
{
	Dash,
	Attack,
	Jump,
	Action,
	Chat,
	Ping
}
