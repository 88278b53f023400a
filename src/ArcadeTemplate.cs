using System.Collections.Generic;

public class ArcadeTemplate {
	static ArcadeDirection[] opposite = {
		ArcadeDirection.Bottom, ArcadeDirection.Top, ArcadeDirection.Right, ArcadeDirection.Left,
		ArcadeDirection.BottomRight, ArcadeDirection.BottomLeft, ArcadeDirection.TopRight, ArcadeDirection.TopLeft
	};
	
	public int badge;
	public int order;
	public bool isPioneer;
	public List<ArcadeDirectionTemplate> availableMovement = new List<ArcadeDirectionTemplate>();
	public List<ArcadeDirectionTemplate> prisonedMovement = new List<ArcadeDirectionTemplate>();
	
	// A path has just come in by dir: the way back is drawn already.
	public void PrisonDirection(ArcadeDirectionTemplate dir) {
		int index = availableMovement.FindIndex(x => x.direction == opposite[(int) dir.direction]);
		if(index == -1)
			return;
		ArcadeDirectionTemplate back = availableMovement[index];
		back.color = dir.color;
		back.owner = dir.owner;
		availableMovement.RemoveAt(index);
		prisonedMovement.Add(back);
	}
	
	// Taken off its path: unvisited again, while the moves it has tried stay prisoned.
	public void Reset() {
		order = 10;
		isPioneer = false;
	}
	
	public int TraverseMaxOrder() {
		int best = 0;
		for (int i = 1; i < availableMovement.Count; i++) {
			if(Target(i).order > Target(best).order)
				best = i;
		}
		return best;
	}
	
	ArcadeTemplate Target(int index) {
		ArcadeGenerator generator = ArcadeGenerator.Instance;
		return generator.ArcadeList[badge + generator.DirectionToInt(availableMovement[index])];
	}
}
