// The arcade scene, built as the engine would load it: its objects with their fields wired.
using UnityEngine;

public static class ArcadeScene {
	/// <summary>
	/// Unload comes first because it destroys the previous scene's objects. A destroyed object
	/// compares equal to null, so each new Awake finds its static instance empty and registers
	/// itself instead of logging Multiple instances.
	/// </summary>
	public static void Build() {
		EngineLoop.Unload();
		GameObject arcade = new GameObject("ArcadeGenerator");
		// Six lists are added before the generator, so they already exist when the generator's
		// Awake runs inside AddComponent.
		for (int i = 0; i < 6; i++)
			arcade.AddComponent<StageListController>();
		ArcadeGenerator generator = arcade.AddComponent<ArcadeGenerator>();
		generator.prepare = new PreparationTemplate[] { new PreparationTemplate(), new PreparationTemplate(), new PreparationTemplate() };
		generator.predefinePrefab = new GameObject("PredefineStage");
		for (int i = 0; i < 6; i++)
			generator.predefinePrefab.AddComponent<StageListController>();
		generator.frenzyStageList = Add<StageListController>("FrenzyStage");
		
		// What the game ships in the predefined prefab: a few stages of each difficulty, made by the generator itself.
		StageListController[] predefined = generator.predefinePrefab.GetComponents<StageListController>();
		for (int difficulty = 10; difficulty < 20; difficulty++) {
			// Difficulties 10–11 go to list 0, 12–15 to list 1 and 16–19 to list 2, and list band
			// + 3 gets the same difficulty plus 100. So 13 ships to list 1 and 113 to list 4. At
			// two stages per Ship, lists 0 and 3 get 4 stages and the rest get 8.
			int band = difficulty < 12 ? 0 : difficulty < 16 ? 1 : 2;
			// Ship goes through ArcadeGenerator.Instance, so this loop runs only after the
			// generator has been added.
			Ship(predefined[band], difficulty);
			Ship(predefined[band + 3], difficulty + 100);
		}
		// The frenzy list gets two stages of difficulty 10.
		Ship(generator.frenzyStageList, 10);
		
		GameObjectHelper helper = Add<GameObjectHelper>("GameObjectHelper");
		helper.limitSolutionText = Add<UILabel>("LimitSolutionText");
		helper.limitTimeText = Add<UILabel>("LimitTimeText");
		helper.frenzyText = Add<UILabel>("FrenzyText");
		helper.challengeText = Add<UILabel>("ChallengeText");
		helper.sound = Add<AudioSource>("Sound");
		helper.music = Add<AudioSource>("Music");
		helper.challengeSound = new AudioClip { name = "challenge" };
		helper.OSTArcadeGame = new AudioClip { name = "OSTArcadeGame" };
		helper.ChallengeFlare = new GameObject("ChallengeFlare");
		helper.HomeArcade = new GameObject("HomeArcade");
		helper.PerfectGreatCoolContainer = new GameObject("PerfectGreatCoolContainer").transform;
		helper.PiecePanel = new GameObject("PiecePanel").transform;
		helper.DummyLinePanel = new GameObject("DummyLinePanel").transform;
		helper.CheckerPanel = new GameObject("CheckerPanel").transform;
		helper.SubPiecePanel = Child("SubPiecePanel", helper.PiecePanel);
		helper.SubPiecePanel2 = Child("SubPiecePanel2", helper.PiecePanel);
		helper.SubDummyLinePanel = Child("SubDummyLinePanel", helper.DummyLinePanel);
		helper.SubDummyLinePanel2 = Child("SubDummyLinePanel2", helper.DummyLinePanel);
		helper.SubCheckerPanel = Child("SubCheckerPanel", helper.CheckerPanel);
		helper.SubCheckerPanel2 = Child("SubCheckerPanel2", helper.CheckerPanel);
		helper.White1Pos = Card("White1", out helper.White1Rot);
		helper.White2Pos = Card("White2", out helper.White2Rot);
		helper.Grey1Pos = Card("Grey1", out helper.Grey1Rot);
		helper.Grey2Pos = Card("Grey2", out helper.Grey2Rot);
		helper.Black1Pos = Card("Black1", out helper.Black1Rot);
		helper.Black2Pos = Card("Black2", out helper.Black2Rot);
		helper.cameraTween = Add<TweenPosition>("Camera");
		// The tween is disabled so the frame loop skips its Update and it stays at its start until
		// tweenCam enables and plays it.
		helper.cameraTween.enabled = false;
		helper.timeExtender = Add<TimeExtenderController>("TimeExtender");
		helper.OutlineObstacle = Add<OutlineController>("OutlineObstacle");
		helper.OutlineObstacle.sprite = helper.OutlineObstacle.gameObject.AddComponent<UISprite>();
		helper.OutlineObstacle.alpha = helper.OutlineObstacle.gameObject.AddComponent<TweenAlpha>();
		helper.OutlineObstacle.scale = helper.OutlineObstacle.gameObject.AddComponent<TweenScale>();
		
		// GameData is added last, and its Awake loads the save file from
		// Application.persistentDataPath as soon as it is added.
		Add<GameStageController>("GameStageController");
		Add<GameData>("GameData");
	}
	
	/// <summary>
	/// Sets the difficulty before each prepareStage and reads the joined challenge, colours and
	/// board size after it, storing two stages per call.
	/// </summary>
	static void Ship(StageListController list, int difficulty) {
		ArcadeGenerator generator = ArcadeGenerator.Instance;
		for (int i = 0; i < 2; i++) {
			generator.difficulty = difficulty;
			generator.prepareStage();
			list.stageDefinition.Add(new StageDefinition {
				challenge = generator.JoinAllChallenge(),
				color = generator.JoinAllColor(),
				stageSize = generator.stageSize,
				difficulty = difficulty
			});
		}
	}
	
	static T Add<T>(string name) where T : Component, new() {
		return new GameObject(name).AddComponent<T>();
	}
	
	/// <summary>
	/// Puts a position tween and a rotation tween on one named object.
	/// </summary>
	static TweenPosition Card(string name, out TweenRotation rotation) {
		TweenPosition position = Add<TweenPosition>(name);
		rotation = position.gameObject.AddComponent<TweenRotation>();
		return position;
	}
	
	/// <summary>
	/// Setting parent enters the child in the parent's list, which childCount and GetChild read,
	/// while localPosition stays zero.
	/// </summary>
	static Transform Child(string name, Transform parent) {
		Transform child = new GameObject(name).transform;
		child.parent = parent;
		return child;
	}
}
