/// <summary>
/// The eight moves between neighbouring cells, straight and diagonal.
/// </summary>
public enum ArcadeDirection {
	Top,
	Bottom,
	Left,
	Right,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
