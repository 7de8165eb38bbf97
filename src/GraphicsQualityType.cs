/// <summary>
/// Graphics quality levels, stored in PlayerPrefs as their int value; High is the default.
/// </summary>
public enum GraphicsQualityType
{
	High = 0,
	Medium = 1,
	Low = 2
}
