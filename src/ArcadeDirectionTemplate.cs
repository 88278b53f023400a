/// <summary>
/// One move out of a cell, with the colour and template that claimed it.
/// </summary>
public class ArcadeDirectionTemplate {
	public ArcadeDirection direction;
	public string color;
	public ArcadeTemplate owner;
}
