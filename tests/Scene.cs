using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Scene {
	public const float FRAME = 1.0f / 60.0f;
	public static readonly Vector2[] Boards = {
		new Vector2(3, 3), new Vector2(3, 4), new Vector2(4, 4), new Vector2(4, 5), new Vector2(5, 5), new Vector2(5, 6)
	};

	// A fresh arcade scene, with a save folder of its own and no achievements yet. Seeded, so that each run is the same:
	// on some seeds the generator, which reseeds itself, gives up on a crowded board after its 100 attempts.
	public static void Load() {
		UnityEngine.Random.seed = 14;
		Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
		Achievement.progress.Clear();
		Achievement.unlocked.Clear();
		ArcadeScene.Build();
	}

	public static void Frames(float seconds) {
		for (int i = 0; i < Math.Round(seconds / FRAME); i++)
			EngineLoop.Tick(FRAME);
	}

	// Presses Arcade as the scene's button does, and runs frames until the game is ready.
	public static void PressArcade() {
		ArcadeGenerator.Instance.prepareGameStage();
		ArcadeGenerator.Instance.stageGenerator();
		for (int i = 0; ArcadeGenerator.Instance.isFirstTime; i++) {
			Assert.True(i < 100000, "the arcade never got ready");
			EngineLoop.Tick(FRAME);
		}
	}

	// A stage's rules: a board size, as many colours as cells, paths of neighbouring cells, each line drawn once, all four edges touched.
	public static void AssertStage(string challenge, string color, Vector2 size) {
		int[] cells = challenge.Split('#').Select(int.Parse).ToArray();
		string[] colors = color.Split('#');
		int x = (int) size.x, y = (int) size.y;
		Assert.Contains(size, Boards);
		Assert.Equal(cells.Length, colors.Length);
		Assert.All(colors, c => Assert.Contains(c, ArcadeGenerator.Instance.ColorList));
		Assert.All(cells, c => Assert.InRange(c, 1, x * y));
		HashSet<int> lines = new HashSet<int>();
		for (int i = 1; i < cells.Length; i++) {
			if(colors[i] != colors[i - 1])
				continue;
			Assert.True(lines.Add(Math.Min(cells[i], cells[i - 1]) * 100 + Math.Max(cells[i], cells[i - 1])), "a line drawn twice in " + challenge);
			int rows = Math.Abs((cells[i] - 1) / x - (cells[i - 1] - 1) / x);
			int columns = Math.Abs((cells[i] - 1) % x - (cells[i - 1] - 1) % x);
			Assert.True(rows <= 1 && columns <= 1 && cells[i] != cells[i - 1], "not neighbours in " + challenge);
		}
		Assert.Contains(cells, c => c <= x);
		Assert.Contains(cells, c => c > x * (y - 1));
		Assert.Contains(cells, c => c % x == 1 % x);
		Assert.Contains(cells, c => c % x == 0);
	}
}
