/// <summary>
/// The three kinds of board item; Board treats only Goal as non-solid.
/// </summary>
public enum ItemType
{
	Pawn,
	Goal,
	Block
}
