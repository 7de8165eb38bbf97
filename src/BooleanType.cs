/// <summary>
/// Boolean as an enum with fixed values: False is 0 and True is 1.
/// </summary>
public enum BooleanType
{
	False = 0,
	True = 1
}
