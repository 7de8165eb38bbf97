/// <summary>
/// Herd behaviours: Attack herds chase whoever hits them, and every other type flees.
/// </summary>
public enum NpcFlockType
{
	animal,
	Defence,
	Attack
}
