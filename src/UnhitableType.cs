/// <summary>
/// Enumerates three hit states, numbered 0 to 2 in declared order.
/// </summary>
public enum UnhitableType
{
	Hitable,
	Unhitable,
	UnhitableWithImage
}
