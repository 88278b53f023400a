// Stand-in for the platform's achievements service: it keeps what it was told, readable by a test, and reaches no server.
using System.Collections.Generic;

public static class Achievement {
	public static Dictionary<int, int> progress = new Dictionary<int, int>();
	public static List<int> unlocked = new List<int>();

	public static void Increment(int id, int steps) {
		int current;
		progress.TryGetValue(id, out current);
		progress[id] = current + steps;
	}

	public static void Unlock(int id) {
		if(!unlocked.Contains(id))
			unlocked.Add(id);
	}
}
