/// <summary>
/// Kinds of object list kept in GameObjectCache, used as list keys.
/// </summary>
public enum ObjectListType
{
	Player,
	Npc,
	Meat,
	PingArrow,
	Num
}
