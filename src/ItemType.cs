/// <summary>
/// The power-ups. None (0) means no item is in use; the others follow ItemManager.items in
/// order. The lower-case names are part of the analytics event names.
/// </summary>
public enum ItemType
{
	None = 0,
	Destroy,
	MakeBlockSmall,
	RotateBlock
}
