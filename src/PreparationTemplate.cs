/*
 * Holds challenge cells and numPiece, which the tests expect to equal their count.
 */
using System.Collections.Generic;

public class PreparationTemplate {
	public List<int> challenge = new List<int>();
	public int numPiece;
}
