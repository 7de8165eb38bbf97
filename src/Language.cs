/// <summary>
/// Supported interface languages, each with a fixed int value.
/// </summary>
public enum Language
{
	English = 0,
	Korean = 1,
	Japanese = 2,
	Chinese = 3
}
