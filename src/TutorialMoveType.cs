/// <summary>
/// Kinds of tutorial move; TileTintController shows a next-tile suggestion only for a Swipe.
/// </summary>
public enum TutorialMoveType {
	AddTile,
	Swipe,
	Drag
}
