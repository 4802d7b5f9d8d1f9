/// <summary>
/// The games of the cross-promotion; LocalSettings names which one this is.
/// </summary>
public enum GameType
{
	PawnPuzzle,
	LinePuzzle,
	WordPuzzle,
	NumberPuzzle
}
