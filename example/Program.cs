// Plays the engine's part: loads the arcade scene, presses Arcade, runs the frames and prints what was loaded.
using System;
using UnityEngine;

public static class Program {
	public static void Main() {
		ArcadeScene.Build();
		ArcadeGenerator.Instance.prepareGameStage();
		ArcadeGenerator.Instance.stageGenerator();
		int frames = 0;
		int readyFrame = -1;
		// Runs until isFirstTime clears and then 90 more frames, 1.5 seconds at 60 frames per
		// second, so being ready at frame 40 stops the loop at frame 130. The loop never ends if
		// the arcade never gets ready.
		while(readyFrame < 0 || frames < readyFrame + 90) {
			EngineLoop.Tick(1.0f / 60.0f);
			frames += 1;
			if(readyFrame < 0 && !ArcadeGenerator.Instance.isFirstTime)
				readyFrame = frames;
		}
		
		GameStageController stage = GameStageController.Instance;
		GameObjectHelper helper = GameObjectHelper.Instance;
		Console.WriteLine("Stage " + stage.stage + ": " + stage.stageSize.x + "x" + stage.stageSize.y + ", " + helper.gameState);
		Console.WriteLine("Challenge: " + stage.stageChallenge);
		Console.WriteLine("Colours:   " + stage.stageColor);
		Console.WriteLine("Pieces on board 0, row by row:");
		// Every row starts as null, and appending to null gives just the appended text.
		string[] rows = new string[(int) stage.stageSize.y];
		for (int i = 0; i < helper.SubPiecePanel.childCount; i++) {
			Transform piece = helper.SubPiecePanel.GetChild(i);
			// Pieces sit at y = -row * 150, so badge 5 on a 3-wide board, at y = -150, goes to row
			// 1.
			rows[(int) (-piece.localPosition.y / GameStageController.PIECE_SPACING)] += " " + piece.gameObject.GetComponent<GamePieceController>().badge;
		}
		foreach (string row in rows)
			Console.WriteLine(" " + row);
		Console.WriteLine("Lines on board 0:");
		for (int i = 0; i < helper.SubDummyLinePanel.childCount; i++)
			Console.WriteLine("  " + helper.SubDummyLinePanel.GetChild(i).name);
		StageListController[] lists = ArcadeGenerator.Instance.stage;
		for (int i = 0; i < lists.Length; i++)
			Console.WriteLine("List " + i + ": " + lists[i].stageDefinition.Count + " stages");
	}
}
