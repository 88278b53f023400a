/*
 * Tests the generator in seeded scenes built by Scene.Load, with Scene.AssertStage checking each
 * stage's board size, colours, neighbouring steps, single lines and edges. One test presses Arcade
 * and ticks until the six lists hold 66 stages together, then checks each list's difficulty band.
 * Another runs prepareStage for each difficulty in two traversing modes, and a third checks the
 * Join helpers on fixed input.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class GeneratorTests {
	[Fact]
	public void TheArcadeFillsEachListWithValidStagesOfItsOwnDifficulties() {
		Scene.Load();
		Scene.PressArcade();
		StageListController[] lists = ArcadeGenerator.Instance.stage;
		// Fails after 200000 frames instead of looping forever.
		for (int i = 0; lists.Sum(list => list.stageDefinition.Count) < 66; i++) {
			Assert.True(i < 200000, "the arcade never made all its stages");
			EngineLoop.Tick(Scene.FRAME);
		}
		// List i may only hold difficulties in bands[i], the same bands the scene ships the
		// predefined lists in.
		int[][] bands = { new[] { 10, 11 }, new[] { 12, 15 }, new[] { 16, 19 }, new[] { 110, 111 }, new[] { 112, 115 }, new[] { 116, 119 } };
		for (int i = 0; i < 6; i++) {
			Assert.NotEmpty(lists[i].stageDefinition);
			foreach (StageDefinition stage in lists[i].stageDefinition) {
				Assert.InRange(stage.difficulty, bands[i][0], bands[i][1]);
				Scene.AssertStage(stage.challenge, stage.color, stage.stageSize);
			}
		}
	}

	[Theory]
	[InlineData(ArcadeGenerator.TraversingMode.RandomPick)]
	[InlineData(ArcadeGenerator.TraversingMode.PrioritizeLower)]
	public void PrepareStageMakesValidStagesOnEveryBoard(ArcadeGenerator.TraversingMode mode) {
		Scene.Load();
		ArcadeGenerator generator = ArcadeGenerator.Instance;
		generator.traversingMode = mode;
		HashSet<Vector2> boards = new HashSet<Vector2>();
		// The game's difficulties, then 20 and 25 for the 5x5 and 5x6 boards, three times over.
		int[] difficulties = Enumerable.Range(10, 10).Concat(Enumerable.Range(110, 10)).Concat(new[] { 20, 25 }).ToArray();
		// Ten, ten and two difficulties, three times over, make 66 calls, after which all six
		// board sizes must have come up.
		foreach (int difficulty in difficulties.Concat(difficulties).Concat(difficulties)) {
			generator.difficulty = difficulty;
			generator.prepareStage();
			Scene.AssertStage(generator.JoinAllChallenge(), generator.JoinAllColor(), generator.stageSize);
			Assert.All(generator.prepare, prepare => Assert.Equal(prepare.numPiece, prepare.challenge.Count));
			boards.Add(generator.stageSize);
		}
		Assert.Equal(6, boards.Count);
	}

	[Fact]
	public void JoinsChallengesAndColours() {
		Scene.Load();
		ArcadeGenerator generator = ArcadeGenerator.Instance;
		Assert.Equal("3#7#8", generator.JoinChallenge(new List<int> { 3, 7, 8 }));
		Assert.Equal("3", generator.JoinChallenge(new List<int> { 3 }));
		Assert.Equal("orange#orange#orange", generator.JoinColor(3, 1));
		generator.prepare = new PreparationTemplate[] {
			new PreparationTemplate { challenge = new List<int> { 1, 2 } },
			new PreparationTemplate(),
			new PreparationTemplate { challenge = new List<int> { 4, 5, 6 } }
		};
		// The empty middle template is expected to add nothing, and each template's cells to share
		// one colour.
		Assert.Equal("1#2#4#5#6", generator.JoinAllChallenge());
		Assert.Equal("green#green#red#red#red", generator.JoinAllColor());
	}
}
