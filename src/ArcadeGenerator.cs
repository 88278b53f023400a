/*
 * Generates and serves puzzle stages for the arcade mode from a single Unity component. The arcade
 * coroutine takes difficulty values from a queue and builds a random board of up to three colored
 * paths, walking and backtracking cell by cell. DifficultyMapper sizes each board, randomStage2
 * walks it through GetFirstMove and GetNextMove, and prepareStage2 checks it; the encoded result
 * goes into one of six pools. RequestGameStage takes a stage for the current difficulty out of a
 * pool, or from a predefined pool, and queues that difficulty so the loop builds a replacement.
 * Awake must empty the pools and Start must load the predefined ones before any request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// The walk state (prepare, ArcadeList, availablePieces, stageSize, currentPrepare, isCompleted)
/// lives in fields. The coroutine build and the synchronous prepareStage both rewrite it, so two
/// builds running together would overwrite each other's board.
/// </summary>
public class ArcadeGenerator : MonoBehaviour {
	public enum ComboType {
		Perfect = 0,
		Great = 1,
		Cool = 2
	}
	
	/// <summary>
	/// Set once in Awake. A second component logs an error and leaves this pointing at the first.
	/// </summary>
	static ArcadeGenerator instance;

	public const int ARCADE_GAME_TIME = 60;		// in seconds
	public const int REPEAT_REQUIRED = 2;
	public const int SOLUTION_LIMIT = 6;
	public const int TIME_EXTENDER_LIMIT = 1;
	public const float FRENZY_TIME = 15.0f;
	
	/// <summary>
	/// Board width (x, columns) and height (y, rows). DifficultyMapper overwrites it on each build,
	/// DirectionToInt reads it, and arcade copies it into each stored stage, so it must not change
	/// between building a board and saving it.
	/// </summary>
	public Vector2 stageSize = new Vector2(4, 5);
	/// <summary>
	/// Three path slots, one per color in ColorList. Each holds a target length numPiece and the
	/// badges walked so far. DifficultyMapper replaces the whole array on every build unless
	/// generateMode is Manual.
	/// </summary>
	public PreparationTemplate[] prepare;
	public bool createMode = false;
	public TraversingMode traversingMode = TraversingMode.RandomPick;
	public GenerateMode generateMode = GenerateMode.BasedOnDifficulty;
	public int difficulty;
	
	/// <summary>
	/// Index (0 to 2) of the path being extended. GetFirstMove and GetNextMove append to
	/// prepare[currentPrepare] and color their moves with ColorList[currentPrepare].
	/// </summary>
	[HideInInspector] public int currentPrepare;
	/// <summary>
	/// Cells indexed by badge. An extra cell at index 0 shifts the list so that badge n sits at
	/// index n.
	/// </summary>
	[HideInInspector] public List<ArcadeTemplate> ArcadeList;
	/// <summary>
	/// Badges not yet drawn by GetFirstMove. A drawn badge is removed even when it is rejected.
	/// </summary>
	[HideInInspector] public List<int> availablePieces;
	[HideInInspector] public string[] ColorList = {"green", "orange", "red"};
	
	public StageListController[] stage;
	/// <summary>
	/// Board sizes as (columns, rows), smallest first. DifficultyMapper picks a neighbouring pair
	/// per difficulty band, and RequestGameStage compares against entries 1 and 2 to grant the
	/// challenge multiplier.
	/// </summary>
	private Vector2[] BoardGrid = {
		new Vector2 {x = 3, y = 3}, new Vector2 {x = 3, y = 4}, new Vector2 {x = 4, y = 4},
		new Vector2 {x = 4, y = 5}, new Vector2 {x = 5, y = 5}, new Vector2 {x = 5, y = 6}
	};
	public GameObject predefinePrefab;
	public StageListController[] predefineStage;
	/// <summary>
	/// Difficulty values waiting to be generated. arcade fills it and takes one value per generated
	/// stage.
	/// </summary>
	private Queue<int> backup;
	/// <summary>
	/// Difficulties of stages that RequestGameStage has taken out of the pools. arcade moves one
	/// per loop pass into backup, so each served stage is rebuilt.
	/// </summary>
	private Queue<int> tempbackup;
	/// <summary>
	/// Result flag shared by the build methods. randomStage2 sets it true and clears it if a path
	/// cannot start; prepareStage2 then clears it again when a check on the finished board fails.
	/// </summary>
	private bool isCompleted = false;
	/// <summary>
	/// Build attempts in the current prepareStage call. randomStage and randomStage2 increment it,
	/// and their callers stop at 100.
	/// </summary>
	private int bigAttempt = 0;
	/// <summary>
	/// Tally of moves refused because they hit a path endpoint; reset on each prepareStage call.
	/// </summary>
	private int headache = 0;
	/// <summary>
	/// Tally of steps undone after a dead end; reset on each prepareStage call.
	/// </summary>
	private int backtrack = 0;
	
	public StageListController frenzyStageList;
	
	/// <summary>
	/// Stops arcade from starting twice. Nothing in this class clears it, so the generator runs
	/// once per component lifetime.
	/// </summary>
	private bool isGeneratorStarted = false;
	
	/// <summary>
	/// True until the generator has buffered enough stages to call rdy. While it is true,
	/// randomStage2 runs without yielding to frames.
	/// </summary>
	public bool isFirstTime = true;
	
	public static ArcadeGenerator Instance {
		get {
			return instance;
		}
	}
	
	/// <summary>
	/// Starts arcade by name. The flag is set inside arcade, which also returns at once if the flag
	/// was already set.
	/// </summary>
	public void stageGenerator() {
		if(!isGeneratorStarted)
			StartCoroutine("arcade");
	}
	
	/// <summary>
	/// Resets the per-run counters before an arcade session. Difficulty restarts at 10, frenzy ends
	/// (its banner is hidden if it was showing), and the combo tallies on GameStageController are
	/// zeroed. The two time-extender branches differ only in whether its limit label is visible.
	/// </summary>
	public void prepareGameStage() {
		GameStageController.Instance.currentStageTimes = 0.0f;
		solutionUsage = 0;
		GameObjectHelper.Instance.limitSolutionText.alpha = 0;
		skipUsage = 0;
		if(GameData.Instance.data.timeExtenderMaster == 1){
			timeExtenderUsage = 0;
			GameObjectHelper.Instance.limitTimeText.alpha = 1;
		} else {
			timeExtenderUsage = 0;
			GameObjectHelper.Instance.limitTimeText.alpha = 0;
		}
		solutionNum = 0;
		total = 0;
		repeatNum = 0;
		pieceCount = 0;
		currentDifficulty = 10;
		if(Instance.isFrenzy)
			GameObjectHelper.Instance.showFrenzy(false);
		isFrenzy = false;
		frenzyNum = 0;
		frenzySessionCount = 0;
		challengeCount = 0;
		GameStageController.Instance.maxPerfectStreak = 0;
		GameStageController.Instance.perfectStreak = 0;
		GameStageController.Instance.perfectCount = 0;
		GameStageController.Instance.greatCount = 0;
		GameStageController.Instance.coolCount = 0;
		GameStageController.Instance.isAlarmFinished = false;
	}
	
	/// <summary>
	/// Request a new stage
	/// </summary>
	public void RequestGameStage(bool special = false) {
		// Picks the next stage to play and writes its challenge, color and size into
		// GameStageController. Difficulty rises by one after every REPEAT_REQUIRED (2) requests,
		// up to 19: starting from 10, requests 1 and 2 use 10, requests 3 and 4 use 11, and so on.
		mult = 1;
		if(repeatNum >= REPEAT_REQUIRED) {
			if(currentDifficulty < 19)
				currentDifficulty += 1;
			repeatNum = 0;
		}
		repeatNum+=1;
		total+=1;
		int arrayPick = 0;
		int difficultyTemp = 0;
		// Pool index by band: 10 to 11 gives 0, 12 to 15 gives 1, 16 to 19 gives 2. These match
		// the targets arcade uses when storing stages.
		if(currentDifficulty < 12 || (currentDifficulty > 100 && currentDifficulty < 112) ) {
			arrayPick = 0;
		} else if(currentDifficulty < 16 || (currentDifficulty > 100 && currentDifficulty < 116) ) {
			arrayPick = 1;
		} else if(currentDifficulty < 20 || (currentDifficulty > 100 && currentDifficulty < 120) ) {
			arrayPick = 2;
		}
		// Special stages come from pools 3 to 5 and carry difficulty plus 100. For example, 14
		// becomes 114 in pool 4, which is where arcade stores 114.
		if(special) {
			arrayPick += 3;
			difficultyTemp = currentDifficulty + 100;
		} else {
			difficultyTemp = currentDifficulty;
		}
		
		StageDefinition selectStage = null;
		// A generated stage is used once. The match is removed from its pool and its difficulty
		// queued in tempbackup, which arcade moves into backup so a replacement gets built.
		int foundStageIndex = Instance.stage[arrayPick].stageDefinition.FindIndex(x => x.difficulty == difficultyTemp);
		if(foundStageIndex != -1) {
			selectStage = Instance.stage[arrayPick].stageDefinition[foundStageIndex];
			Instance.stage[arrayPick].stageDefinition.RemoveAt(foundStageIndex);
			tempbackup.Enqueue(difficultyTemp);
		} else {
			// With no generated match, a random predefined stage of the same difficulty is used.
			// If none matches, newPos is Random.Range(0, 0), which is 0, so the first predefined
			// stage in that pool is taken.
			List<StageDefinition> tempStageListPrepare = Instance.predefineStage[arrayPick]
				.stageDefinition.FindAll(x => x.difficulty == difficultyTemp);
			int newPos = Random.Range(0, tempStageListPrepare.Count);
			if(tempStageListPrepare.Count > 0)
				selectStage = tempStageListPrepare[newPos];
			else
				selectStage = Instance.predefineStage[arrayPick].stageDefinition[newPos];
		}
		
		GameStageController.Instance.stageChallenge = selectStage.challenge;
		GameStageController.Instance.stageColor = selectStage.color;
		GameStageController.Instance.stageSize = selectStage.stageSize;
		
		// mult becomes 2 only when the chosen board is the smaller of the two sizes its band can
		// produce: 3x4 at difficulty 14 to 15, or 4x4 at 17 to 19. At plain difficulty 14,
		// DifficultyMapper picks the smaller board with chance (14-12)*10 = 20%, and generated
		// special stages always use it. A match also plays the challenge sound unless muted and
		// shows a flare that is destroyed after one second.
		if(currentDifficulty < 14) {
			mult = 1;
			GameObjectHelper.Instance.showChallengeAlpha(false);
		} else if (currentDifficulty < 16) {
			if(GameStageController.Instance.stageSize == BoardGrid[1]) {
				mult = 2;
				if(!GameObjectHelper.Instance.sound.mute) {
					GameObjectHelper.Instance.sound.PlayOneShot(GameObjectHelper.Instance.challengeSound);
				}
				GameObject flare = Instantiate(GameObjectHelper.Instance.ChallengeFlare, Vector3.zero, Quaternion.identity) as GameObject;
				flare.transform.parent = GameObjectHelper.Instance.PerfectGreatCoolContainer;
				flare.transform.localPosition = new Vector3(0.0f, 650.0f, 0.0f);
				Destroy(flare, 1.0f);
				GameObjectHelper.Instance.showChallengeAlpha(true);
			} else {
				mult = 1;
				GameObjectHelper.Instance.showChallengeAlpha(false);
			}
		} else if (currentDifficulty < 20 && currentDifficulty != 16) {
			if(GameStageController.Instance.stageSize == BoardGrid[2]) {
				mult = 2;
				if(!GameObjectHelper.Instance.sound.mute) {
					GameObjectHelper.Instance.sound.PlayOneShot(GameObjectHelper.Instance.challengeSound);
				}
				GameObject flare = Instantiate(GameObjectHelper.Instance.ChallengeFlare, Vector3.zero, Quaternion.identity) as GameObject;
				flare.transform.parent = GameObjectHelper.Instance.PerfectGreatCoolContainer;
				flare.transform.localPosition = new Vector3(0.0f, 650.0f, 0.0f);
				Destroy(flare, 1.0f);
				GameObjectHelper.Instance.showChallengeAlpha(true);
			} else {
				mult = 1;
				GameObjectHelper.Instance.showChallengeAlpha(false);
			}
		} else {
			mult = 1;
			GameObjectHelper.Instance.showChallengeAlpha(false);
		}
		
		// On the first stage at difficulty 13 or below, once pieceCount exceeds 200, repeatNum may
		// be bumped to 2, so the next request advances difficulty after a single stage. The chance
		// is 170 - 10*difficulty percent: 70% at 10, 40% at 13. Unity's shared generator is
		// reseeded from its own output first.
		if( currentDifficulty <= 13 && repeatNum == 1 && pieceCount > 200 ) {
			Random.seed = Random.Range(0, 10000);
			int offset = 170 - currentDifficulty * 10;
			int random = Random.Range(0, 100);
			if(random < offset) {
				repeatNum += 1;
			}
		}
	}
	
	/// <summary>
	/// Serves a random stage from frenzyStageList with multiplier 1, leaving difficulty and the
	/// generated pools untouched, then swaps two of its three colors.
	/// </summary>
	public void RequestFrenzy() {
		mult = 1;
		GameObjectHelper.Instance.showChallengeAlpha(false);
		Random.seed = Random.Range(0, 10000);
		int selectStage = Random.Range(0, frenzyStageList.stageDefinition.Count);
		GameStageController.Instance.stageChallenge = frenzyStageList.stageDefinition[selectStage].challenge;
		GameStageController.Instance.stageColor = frenzyStageList.stageDefinition[selectStage].color;
		List<string> tempString = new List<string> {
		        "green",
		        "red",
		        "orange",
		    };
	    // Dropping one of the three names leaves the pair to swap, and the three Replace calls
	    // swap them through the temporary token "nothing". If red is dropped: green becomes
	    // nothing, orange becomes green, nothing becomes orange, so green and orange trade places
	    // and red is kept. Replace works on substrings, so the token must not already appear in
	    // the color string.
	    tempString.RemoveAt(Random.Range(0,3));
		GameStageController.Instance.stageColor = GameStageController.Instance.stageColor.Replace(tempString[0], "nothing");
		GameStageController.Instance.stageColor = GameStageController.Instance.stageColor.Replace(tempString[1], tempString[0]);
		GameStageController.Instance.stageColor = GameStageController.Instance.stageColor.Replace("nothing", tempString[1]);
		GameStageController.Instance.stageSize = frenzyStageList.stageDefinition[selectStage].stageSize;
		
		total+=1;
	}
	
	
	/// <summary>
	/// Endless generator loop. It seeds backup with 66 difficulties in band order: 8 of 10 to 11,
	/// 12 of 12 to 15, 16 of 16 to 19, then 6 of 110 to 111, 12 of 112 to 115 and 12 of 116 to 119.
	/// It builds one stage per value and stores it in the pool for its band. When the queue first
	/// falls below 40, after 27 stages all between 10 and 17, it calls rdy instead of building on
	/// that pass.
	/// </summary>
	IEnumerator arcade () {
		if(!isGeneratorStarted)
			isGeneratorStarted = true;
		else {
			yield break;
		}
		// Forces random walks sized by DifficultyMapper, whatever the inspector says.
		traversingMode = TraversingMode.RandomPick;
		generateMode = GenerateMode.BasedOnDifficulty;
		backup = new Queue<int>();
		tempbackup = new Queue<int>();
		// Each array gives how many copies of each consecutive difficulty to queue. For example,
		// {4, 4} queues four 10s and then four 11s.
		int[] backup0 = { 4, 4 };
		for(int i=0;i<backup0.Length;i++) {
			for(int j=0;j<backup0[i];j++) {
				if(i == 0) {
					backup.Enqueue(10);
				} else {
					backup.Enqueue(11);
				}
			}
		}
		
		int[] backup1 = { 3, 3, 3, 3 };
		for(int i=0;i<backup1.Length;i++) {
			for(int j=0;j<backup1[i];j++) {
				if(i == 0) {
					backup.Enqueue(12);
				} else if(i == 1) {
					backup.Enqueue(13);
				} else if(i == 2) {
					backup.Enqueue(14);
				} else {
					backup.Enqueue(15);
				}
			}
		}
		
		int[] backup2 = { 4, 4, 4, 4 };
		for(int i=0;i<backup2.Length;i++) {
			for(int j=0;j<backup2[i];j++) {
				if(i == 0) {
					backup.Enqueue(16);
				} else if(i == 1) {
					backup.Enqueue(17);
				} else if(i == 2) {
					backup.Enqueue(18);
				} else {
					backup.Enqueue(19);
				}
			}
		}
		
		int[] backupz0 = { 3, 3 };
		for(int i=0;i<backupz0.Length;i++) {
			for(int j=0;j<backupz0[i];j++) {
				if(i == 0) {
					backup.Enqueue(110);
				} else {
					backup.Enqueue(111);
				}
			}
		}
		
		int[] backupz1 = { 3, 3, 3, 3 };
		for(int i=0;i<backupz1.Length;i++) {
			for(int j=0;j<backupz1[i];j++) {
				if(i == 0) {
					backup.Enqueue(112);
				} else if(i == 1) {
					backup.Enqueue(113);
				} else if(i == 2) {
					backup.Enqueue(114);
				} else {
					backup.Enqueue(115);
				}
			}
		}
		
		int[] backupz2 = { 3, 3, 3, 3 };
		for(int i=0;i<backupz2.Length;i++) {
			for(int j=0;j<backupz2[i];j++) {
				if(i == 0) {
					backup.Enqueue(116);
				} else if(i == 1) {
					backup.Enqueue(117);
				} else if(i == 2) {
					backup.Enqueue(118);
				} else {
					backup.Enqueue(119);
				}
			}
		}
		
		int target = 0;
		while(true) {
			// Re-queues at most one consumed difficulty per pass, behind the values still waiting.
			if(tempbackup.Count > 0) {
				backup.Enqueue(tempbackup.Dequeue());
			}
			if(backup.Count < 40 && isFirstTime) {
				isFirstTime = false;
				rdy();
			} else {
				if(backup.Count > 0)  {
					difficulty = backup.Dequeue();
					// Maps difficulty to pool: 10 to 11 gives 0, 12 to 15 gives 1, 16 to 19 gives
					// 2, 101 to 111 gives 3, 112 to 115 gives 4, 116 to 119 gives 5. Values in the
					// hundreds fail the first three tests because they are not below 20.
					if(difficulty < 12) {
						target = 0;
					} else if(difficulty < 16) {
						target = 1;
					} else if(difficulty < 20) {
						target = 2;
					} else if(difficulty > 100 && difficulty < 112) {
						target = 3;
					} else if(difficulty > 100 && difficulty < 116) {
						target = 4;
					} else if(difficulty > 100 && difficulty < 120) {
						target = 5;
					}
					// Waits until the board is built. prepare and stageSize then hold the result,
					// which is stored as '#'-joined strings.
					yield return StartCoroutine("prepareStage2");
					stage[target].stageDefinition.Add(new StageDefinition {
						challenge = Instance.JoinAllChallenge(),
						color = Instance.JoinAllColor(),
						stageSize = Instance.stageSize,
						difficulty = difficulty
					});
				} else {
					// Nothing is queued, so the loop checks again every three seconds until
					// RequestGameStage sends a difficulty back through tempbackup.
					yield return new WaitForSeconds(3);
				}
			}
		}
	}
	
	/// <summary>
	/// Retries randomStage2 up to 100 times until a board passes every check. The paths are joined
	/// in slot order; a board is rejected if any badge equals the one two places before it, as in
	/// 5, 9, 5, and it must touch all four edges. On a 4x5 board that means some badge in 1 to 4
	/// (top row), in 17 to 20 (bottom row), among 1, 5, 9, 13, 17 (left column) and among 4, 8, 12,
	/// 16, 20 (right column).
	/// </summary>
	IEnumerator prepareStage2() {
		isCompleted = false;
		bigAttempt = 0;
		headache = 0;
		backtrack = 0;
		while(isCompleted == false && bigAttempt < 100) {
			prepare[0].challenge.Clear();
			prepare[1].challenge.Clear();
			prepare[2].challenge.Clear();
			yield return StartCoroutine("randomStage2");
			List<int> fullChallenge = new List<int>();
			fullChallenge.AddRange(prepare[0].challenge);
			fullChallenge.AddRange(prepare[1].challenge);
			fullChallenge.AddRange(prepare[2].challenge);
			if(isCompleted) {
				// The two-apart comparison runs across the joins between paths as well as within
				// them.
				for (int i = 2; i < fullChallenge.Count; i++) {
					if(fullChallenge[i] == fullChallenge[i-2]) { isCompleted = false; break; }
				}
			}
			if(isCompleted) {
				isCompleted = false;
				// Each edge check starts false and turns true on the first badge found on that
				// edge. An earlier failure leaves the flag false, so the later checks are skipped.
				for (int i = 1; i <= (int) stageSize.x; i++) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
			if(isCompleted) {
				isCompleted = false;
				for (int i = (int) (stageSize.x * stageSize.y); i > (int) (stageSize.x * (stageSize.y - 1 )); i--) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
			if(isCompleted) {
				isCompleted = false;
				for (int i = 1; i <= (int) (stageSize.x * stageSize.y); i+= (int) stageSize.x) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
			if(isCompleted) {
				isCompleted = false;
				for (int i = (int) (stageSize.x); i <= (int) (stageSize.x * stageSize.y); i+= (int) stageSize.x) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Builds one candidate board. After sizing it, it creates one cell per badge in row-major
	/// order, badge = (row-1)*columns + column, with only the directions that stay on the board:
	/// three at corners, five on edges, eight inside. It then extends the three paths in turn, one
	/// step per loop pass, and after play has started it yields every third pass to spread the work
	/// over frames.
	/// </summary>
	IEnumerator randomStage2() {
		if(generateMode == GenerateMode.BasedOnDifficulty ||
			generateMode == GenerateMode.BasedOnBoardSize
			)
			DifficultyMapper();
		availablePieces = new List<int>();
		ArcadeList = new List<ArcadeTemplate>();
		ArcadeList.Add(new ArcadeTemplate());
		for (int i = 1; i <= stageSize.y; i++) {
			for (int j = 1; j <= stageSize.x; j++) {
				ArcadeTemplate tempArcade = new ArcadeTemplate ();
				tempArcade.badge = (i - 1) * (int) stageSize.x + j;
				availablePieces.Add((i - 1) * (int) stageSize.x + j);
				// order starts at 10 and drops by one each time a path enters the cell. A value of
				// 10 therefore means untouched, which GetFirstMove and the final move both
				// require.
				tempArcade.order = 10;
				if(j == 1) {
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Right });
					if(i == 1) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
					} else if(i == stageSize.y) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
					} else {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
					}
				} else if(j == (int) stageSize.x) {
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Left });
					if(i == 1) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
					} else if(i == stageSize.y) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					} else {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					}
				} else {
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Left });
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Right });
					if(i == 1) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
					} else if(i == stageSize.y) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					} else {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					}
				}
				ArcadeList.Add(tempArcade);
			}
		}
		ArcadeTemplate current = new ArcadeTemplate ();
		int maxAttempt = 0;
		int ctr = 0;
		isCompleted = true;
		bigAttempt += 1;
		// Runs until every path reaches numPiece or 1000 passes are spent. ctr advances only when
		// the current path made progress or is full, so a failed step retries the same path on the
		// next pass.
		while((prepare[0].challenge.Count < prepare[0].numPiece || prepare[1].challenge.Count < prepare[1].numPiece || prepare[2].challenge.Count < prepare[2].numPiece) && maxAttempt < 1000) {
			if(maxAttempt % 3 == 0 && isFirstTime == false) {
				yield return null;
			}
			maxAttempt += 1;
			currentPrepare = ctr % 3;
			// A full path is skipped. Because this test comes before the empty test, a path with
			// numPiece 0 is never started.
			if(prepare[currentPrepare].challenge.Count == prepare[currentPrepare].numPiece) {
				ctr+=1;
			} else if(prepare[currentPrepare].challenge.Count == 0) {
				current = GetFirstMove();
				if(current.order == 0) {
					ArcadeList[prepare[currentPrepare].challenge.Count].Reset();
					isCompleted = false;
					break;
				}
				ctr+=1;
			} else if(prepare[currentPrepare].challenge.Count == prepare[currentPrepare].numPiece - 1) {
				current = GetNextMove(ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].badge, true);
				// On a dead end the last badge is reset and removed, so the walk backs up one
				// cell. The previous cell keeps its tried directions in prisonedMovement, so the
				// retry from it takes a different direction.
				if (current.order == 0) {
					ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].Reset();
					prepare[currentPrepare].challenge.RemoveAt(prepare[currentPrepare].challenge.Count - 1);
					backtrack += 1;
				} else {
					ctr+=1;
				}
			} else {
				current = GetNextMove(ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].badge);
				if (current.order == 0) {
					ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].Reset();
					prepare[currentPrepare].challenge.RemoveAt(prepare[currentPrepare].challenge.Count - 1);
					backtrack += 1;
				} else {
					ctr+=1;
				}
			}
		}
		if(isCompleted) {
			yield return null;
		}
	}
	
	#region Statistic and Generator
	
	/// <summary>
	/// Registers the singleton and gives every StageListController on this object a new empty list.
	/// arcade and RequestGameStage index these 0 to 5, so six are expected, in band order.
	/// </summary>
	private void Awake()
	{
		if(instance != null)
			Debug.LogError("Multiple instances");
		else
		{
			instance = this;		
			stage = GetComponents<StageListController>();
			for (int i = 0; i < stage.Length; i++)
			{
				stage[i].stageDefinition = new List<StageDefinition>();
			}
		}
	}
	
	/// <summary>
	/// Predefined pools come from the prefab's components, in the same index order as stage.
	/// RequestGameStage falls back to them when a generated pool has no match.
	/// </summary>
	private void Start() {
		predefineStage = predefinePrefab.GetComponents<StageListController>();
	}
	
	/// <summary>
	/// Counts down frenzy only while the game state is IN_GAME, using GameObjectHelper's deltaTime.
	/// When the time runs out it switches the music back, ends frenzy, lowers difficulty through
	/// ReduceDifficulty and hides the banner.
	/// </summary>
	private void Update() {
		if(isFrenzy && GameObjectHelper.Instance.gameState == GameState.IN_GAME) {
			currentFrenzyTime -= GameObjectHelper.Instance.deltaTime;
			if(currentFrenzyTime <= 0.0f) {
				GameObjectHelper.Instance.StartCoroutine("ChangeBG", GameObjectHelper.Instance.OSTArcadeGame);
				isFrenzy = false;
				ReduceDifficulty();
				GameObjectHelper.Instance.showFrenzy(false);
			}
		}
	}
	
	/// <summary>
	/// Lowers difficulty after frenzy by frenzyPieceCount: under 40 no change, 40 to 64 by 1, 65 to
	/// 84 by 2, 85 or more by 3, clamped to 10 to 24. For example, difficulty 15 with 70 pieces
	/// becomes 13.
	/// </summary>
	public void ReduceDifficulty() {
		if(frenzyPieceCount < 40)
			currentDifficulty = Mathf.Clamp(currentDifficulty - 0, 10, 24);		
		else if(frenzyPieceCount < 65)
			currentDifficulty = Mathf.Clamp(currentDifficulty - 1, 10, 24);
		else if(frenzyPieceCount < 85)
			currentDifficulty = Mathf.Clamp(currentDifficulty - 2, 10, 24);
		else
			currentDifficulty = Mathf.Clamp(currentDifficulty - 3, 10, 24);	
	}
	
	/// <summary>
	/// Turns difficulty into a board size and three path lengths in prepare. chance is the percent
	/// probability of using only two paths: 160 - 10*difficulty clamped to 0 to 100. That gives 60
	/// at 10, 40 at 12, 10 at 15, and 0 from 16 up, including every special value over 100.
	/// </summary>
	private void DifficultyMapper() {
		bool useMixedBoard = false;
		if(difficulty > 100)
			useMixedBoard = true;
		int chance = Mathf.Clamp(160 - ( difficulty * 10 ), 0, 100);
		// This local hides the float field of the same name; only the local is set here.
		int pieceCount = 0;
		int diff = 0;
		if(generateMode == GenerateMode.BasedOnBoardSize) {
			// BasedOnBoardSize
			Random.seed = Random.Range(0, 10000);
			if(difficulty < 12)
				pieceCount = Mathf.Clamp(Random.Range(difficulty, 12), difficulty, 12);
			else if(difficulty < 16)
				pieceCount = Mathf.Clamp(Random.Range(difficulty, 16), difficulty, 16);
			else if(difficulty < 20)
				pieceCount = Mathf.Clamp(Random.Range(difficulty, 20), difficulty, 20);
			else if(difficulty < 25)
				pieceCount = Mathf.Clamp(Random.Range(difficulty, 25), difficulty, 25);
			else
				pieceCount = Mathf.Clamp(Random.Range(difficulty, 31), difficulty, 31);
			
		} else {
			// BasedOnDifficulty
			Random.seed = Random.Range(0, 10000);
			// In each band the plain value (a special value minus 100) is both the minimum piece
			// count and the base of the board-size roll. At 13, pieceCount is Random.Range(13,
			// 15), so 13 or 14, and the 3x4 board is chosen with chance (13-12)*10 = 10%,
			// otherwise 4x4. Special values always take the smaller board.
			if(difficulty < 12 || ((difficulty > 100 && difficulty < 112 ) )) {
				int tempDifficulty = difficulty > 100 ? difficulty - 100 : difficulty;
				pieceCount = Random.Range(tempDifficulty, Mathf.Clamp(tempDifficulty + 2, tempDifficulty + 1, 12));
				diff = (tempDifficulty - 9) * 10;
				if(Random.Range(0,100) < diff || useMixedBoard) {
					stageSize = BoardGrid[0];
				} else {
					stageSize = BoardGrid[1];
				}
			} else if(difficulty < 16 || ((difficulty > 100 && difficulty < 116 ) )) {
				int tempDifficulty = difficulty > 100 ? difficulty - 100 : difficulty;
				pieceCount = Random.Range(tempDifficulty, Mathf.Clamp(tempDifficulty + 2, tempDifficulty + 1, 16));
				diff = (tempDifficulty - 12) * 10;
				if(Random.Range(0,100) < diff || useMixedBoard) {
					stageSize = BoardGrid[1];
				} else {
					stageSize = BoardGrid[2];
				}
			} else if(difficulty < 20 || ((difficulty > 100 && difficulty < 120 ) )) {
				int tempDifficulty = difficulty > 100 ? difficulty - 100 : difficulty;
				pieceCount = Random.Range(tempDifficulty, Mathf.Clamp(tempDifficulty + 3, tempDifficulty + 1, 20));
				diff = (tempDifficulty - 16) * 10;
				if(Random.Range(0,100) < diff || useMixedBoard) {
					stageSize = BoardGrid[2];
				} else {
					stageSize = BoardGrid[3];
				}
			} else if(difficulty < 25 || ((difficulty > 100 && difficulty < 125 ) )) {
				int tempDifficulty = difficulty > 100 ? difficulty - 100 : difficulty;
				pieceCount = Random.Range(tempDifficulty, Mathf.Clamp(tempDifficulty + 3, tempDifficulty + 1, 25));
				diff = (tempDifficulty - 20) * 10;
				if(Random.Range(0,100) < diff || useMixedBoard) {
					stageSize = BoardGrid[3];
				} else {
					stageSize = BoardGrid[4];
				}
			} else {
				// From 25 up: a 5x5 board with chance (difficulty-25)*10 percent, otherwise 5x6.
				pieceCount = Random.Range(difficulty, Mathf.Clamp(difficulty + 3, difficulty + 1, 31));
				diff = (difficulty - 25) * 10;
				if(Random.Range(0,100) < diff) {
					stageSize = BoardGrid[4];
				} else {
					stageSize = BoardGrid[5];
				}
			}
		}
		List<int> packPiece = new List<int>();
		packPiece.Add(0);packPiece.Add(0);packPiece.Add(0);
		Random.seed = Random.Range(0, 10000);
		// Two-path split: one slot gets 0 and the others a and pieceCount - a, with a drawn from 4
		// up to, but not including, ceil(2n/3). With n = 10, a is 4 to 6 and the other path 6 to
		// 4.
		if(Random.Range(0,100) < chance) {
			packPiece[0] = 0;
			packPiece[1] = Random.Range(4, Mathf.CeilToInt((float) pieceCount * 2 / 3) );
			packPiece[2] = pieceCount - packPiece[1];
		} else {
			packPiece[0] = Random.Range(4, Mathf.CeilToInt((float) pieceCount * 1 / 2) );
			packPiece[1] = Random.Range(3, Mathf.CeilToInt((float) (pieceCount - packPiece[0]) * 1 / 2) );
			packPiece[2] = pieceCount - packPiece[0] - packPiece[1];
		}
		// Shuffles the three lengths so that any color can get the zero or the longest path.
		int[] tempPack = new int[3];
		int select = Random.Range(0, packPiece.Count);
		tempPack[0] = packPiece[select];
		packPiece.RemoveAt(select);
		select = Random.Range(0, packPiece.Count);
		tempPack[1] = packPiece[select];
		packPiece.RemoveAt(select);
		select = Random.Range(0, packPiece.Count);
		tempPack[2] = packPiece[select];
		packPiece.RemoveAt(select);
		prepare = new PreparationTemplate[] {
			new PreparationTemplate { challenge = new List<int>(), numPiece = tempPack[0] },
			new PreparationTemplate { challenge = new List<int>(), numPiece = tempPack[1] },
			new PreparationTemplate { challenge = new List<int>(), numPiece = tempPack[2] }
		};
	}
	
	/// <summary>
	/// Synchronous version of prepareStage2. It builds in one call without yielding and checks only
	/// the four edges, not the two-apart repeat rule.
	/// </summary>
	public void prepareStage() {
		isCompleted = false;
		bigAttempt = 0;
		headache = 0;
		backtrack = 0;
		while(isCompleted == false && bigAttempt < 100) {
			prepare[0].challenge.Clear();
			prepare[1].challenge.Clear();
			prepare[2].challenge.Clear();
			randomStage();
			List<int> fullChallenge = new List<int>();
			fullChallenge.AddRange(prepare[0].challenge);
			fullChallenge.AddRange(prepare[1].challenge);
			fullChallenge.AddRange(prepare[2].challenge);
			if(isCompleted) {
				// linear first rows
				isCompleted = false;
				for (int i = 1; i <= (int) stageSize.x; i++) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
			if(isCompleted) {
				// linear last rows
				isCompleted = false;
				for (int i = (int) (stageSize.x * stageSize.y); i > (int) (stageSize.x * (stageSize.y - 1 )); i--) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
			if(isCompleted) {
				// linear first columns
				isCompleted = false;
				for (int i = 1; i <= (int) (stageSize.x * stageSize.y); i+= (int) stageSize.x) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
			if(isCompleted) {
				// linear last columns
				isCompleted = false;
				for (int i = (int) (stageSize.x); i <= (int) (stageSize.x * stageSize.y); i+= (int) stageSize.x) {
					if(fullChallenge.Contains(i)) { isCompleted = true; break; }
				}
			}
		}
	}
	
	/// <summary>
	/// Same build as randomStage2, done in a single frame with up to 2000 passes and no yields.
	/// </summary>
	private void randomStage() {
		if(generateMode == GenerateMode.BasedOnDifficulty ||
			generateMode == GenerateMode.BasedOnBoardSize
			)
			DifficultyMapper();
		availablePieces = new List<int>();
		ArcadeList = new List<ArcadeTemplate>();
		ArcadeList.Add(new ArcadeTemplate());
		for (int i = 1; i <= stageSize.y; i++) {
			for (int j = 1; j <= stageSize.x; j++) {
				ArcadeTemplate tempArcade = new ArcadeTemplate ();
				tempArcade.badge = (i - 1) * (int) stageSize.x + j;
				availablePieces.Add((i - 1) * (int) stageSize.x + j);
				tempArcade.order = 10;
				if(j == 1) {
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Right });
					if(i == 1) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
					} else if(i == stageSize.y) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
					} else {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
					}
				} else if(j == (int) stageSize.x) {
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Left });
					if(i == 1) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
					} else if(i == stageSize.y) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					} else {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					}
				} else {
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Left });
					tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Right });
					if(i == 1) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
					} else if(i == stageSize.y) {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					} else {
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Bottom });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.BottomLeft });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.Top });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopRight });
						tempArcade.availableMovement.Add( new ArcadeDirectionTemplate { direction = ArcadeDirection.TopLeft });
					}
				}
				ArcadeList.Add(tempArcade);
			}
		}
		ArcadeTemplate current = new ArcadeTemplate ();
		int maxAttempt = 0;
		int ctr = 0;
		isCompleted = true;
		bigAttempt += 1;
		while((prepare[0].challenge.Count < prepare[0].numPiece || prepare[1].challenge.Count < prepare[1].numPiece || prepare[2].challenge.Count < prepare[2].numPiece) && maxAttempt < 2000) {
			maxAttempt += 1;
			currentPrepare = ctr % 3;
			if(prepare[currentPrepare].challenge.Count == prepare[currentPrepare].numPiece) {
				ctr+=1;
			} else if(prepare[currentPrepare].challenge.Count == 0) {
				current = GetFirstMove();
				if(current.order == 0) {
					ArcadeList[prepare[currentPrepare].challenge.Count].Reset();
					isCompleted = false;
					break;
				}
				ctr+=1;
			} else if(prepare[currentPrepare].challenge.Count == prepare[currentPrepare].numPiece - 1) {
				current = GetNextMove(ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].badge, true);
				if (current.order == 0) {
					ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].Reset();
					prepare[currentPrepare].challenge.RemoveAt(prepare[currentPrepare].challenge.Count - 1);
					backtrack += 1;
				} else {
					ctr+=1;
				}
			} else {
				current = GetNextMove(ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].badge);
				if (current.order == 0) {
					ArcadeList[prepare[currentPrepare].challenge[prepare[currentPrepare].challenge.Count - 1]].Reset();
					prepare[currentPrepare].challenge.RemoveAt(prepare[currentPrepare].challenge.Count - 1);
					backtrack += 1;
				} else {
					ctr+=1;
				}
			}
		}
	}
	
	/// <summary>
	/// Joins badges with '#': [3, 7, 8] gives "3#7#8", and an empty list gives an empty string.
	/// </summary>
	public string JoinChallenge(List<int> data) {
		string tempChallenge = string.Empty;
		if(data.Count >= 1) {
			for (int i = 0; i < data.Count - 1; i++) {
				tempChallenge += data[i] + "#";
			}
			tempChallenge += data[data.Count - 1];
		}
		return tempChallenge;
	}
	/// <summary>
	/// Repeats ColorList[idx] count times with '#' between, one token per badge. idx is the path
	/// slot, so slot 0 is green, 1 orange and 2 red. JoinAllColor only passes counts of at least
	/// one.
	/// </summary>
	public string JoinColor(int count, int idx) {
		string tempColor = string.Empty;
		for (int i = 0; i < count - 1; i++) {
			tempColor += ColorList[idx] + "#";
		}
		tempColor += ColorList[idx];
		return tempColor;
	}
	
	/// <summary>
	/// Joins the non-empty paths in slot order, each followed by '#', then drops the final '#'.
	/// Slots [1, 2, 3], [], [7, 8] give "1#2#3#7#8". This string does not mark where a path ends.
	/// JoinAllColor skips the same empty slots, so its tokens line up one-to-one with these badges,
	/// and the change of color marks each boundary.
	/// </summary>
	public string JoinAllChallenge() {
		string tempAllChallenge = string.Empty;
		for (int i = 0; i < prepare.Length; i++)
		{
			if(prepare[i].challenge.Count > 0)
				tempAllChallenge += JoinChallenge(prepare[i].challenge) + "#";
		}
		tempAllChallenge = tempAllChallenge.Remove(tempAllChallenge.Length - 1);
		return tempAllChallenge;
	}
	
	/// <summary>
	/// For the same slots [1, 2, 3], [], [7, 8], this gives "green#green#green#red#red".
	/// </summary>
	public string JoinAllColor() {
		string tempAllColor = string.Empty;
		for (int i = 0; i < prepare.Length; i++)
		{
			if(prepare[i].challenge.Count > 0)
				tempAllColor += JoinColor(prepare[i].challenge.Count, i) + "#";
		}
		tempAllColor = tempAllColor.Remove(tempAllColor.Length - 1);
		return tempAllColor;
	}

	/// <summary>
	/// Draws random badges from availablePieces until one is untouched (order 10). It marks that
	/// cell as a path endpoint (isPioneer, order 9) and starts the current path with it. Every
	/// drawn badge leaves the list, accepted or not, so a cell already crossed by a path is
	/// discarded when drawn. With fewer than two badges left it returns a new template, which
	/// callers treat as failure through order 0.
	/// </summary>
	public ArcadeTemplate GetFirstMove() {
		int pick;
		ArcadeTemplate tempResult = new ArcadeTemplate();
		bool ownedFirstRow = false;
		while(availablePieces.Count >= 2 && ownedFirstRow == false) {
			pick = Random.Range(0, availablePieces.Count);
			if(ArcadeList[availablePieces[pick]].order == 10) {
					tempResult = ArcadeList[availablePieces[pick]];
					tempResult.order -= 1;
					tempResult.isPioneer = true;
					prepare[currentPrepare].challenge.Add(availablePieces[pick]);
					ownedFirstRow = true;
			}
			availablePieces.RemoveAt(pick);
		}
		return tempResult;
	}
	/// <summary>
	/// Extends the current path by one step from badge last. Each tried direction moves from the
	/// cell's availableMovement to prisonedMovement, tagged with the path color and owner, so it is
	/// not tried again from that cell. A middle step may enter any cell that is not an endpoint,
	/// including one already crossed, and lowers that cell's order. A last step (isLast) needs an
	/// untouched cell, which it marks as an endpoint. When no direction works, it returns a new
	/// template for the caller to treat as failure.
	/// </summary>
	public ArcadeTemplate GetNextMove(int last, bool isLast = false) {
		ArcadeTemplate check = ArcadeList[last];
		if(isLast == false) {
			ArcadeTemplate tempResult = new ArcadeTemplate();
			bool isSuccess = false;
			while(check.availableMovement.Count > 0 && isSuccess == false) {
				int selector;
				if(traversingMode == TraversingMode.RandomPick) {
					selector = Random.Range(0, check.availableMovement.Count);
				} else {
					// In PrioritizeLower mode, TraverseMaxOrder picks the index; the final step
					// always picks at random.
					selector = check.TraverseMaxOrder();
				}
				ArcadeDirectionTemplate dir = check.availableMovement[selector];
				dir.color = ColorList[currentPrepare];
				dir.owner = check;
				check.availableMovement.RemoveAt(selector);
				check.prisonedMovement.Add(dir);
				// The cell's direction list already excludes moves off the board, so the offset
				// from DirectionToInt keeps the badge on the grid without wrapping rows.
				tempResult = ArcadeList[check.badge + DirectionToInt(dir)];
				if(tempResult.isPioneer == false) {
					tempResult.order -= 1;
					prepare[currentPrepare].challenge.Add(tempResult.badge);
					tempResult.PrisonDirection(dir);
					isSuccess = true;
				} else {
					// The target is an endpoint, so the move is counted as refused and another
					// direction is tried.
					headache += 1;
				}
			}
			if (isSuccess) {
				return tempResult;
			} else {
				return new ArcadeTemplate();
			}
		} else {
			ArcadeTemplate tempResult = new ArcadeTemplate();
			bool isSuccess = false;
			while(check.availableMovement.Count > 0 && isSuccess == false) {
				int selector = Random.Range(0, check.availableMovement.Count);
				ArcadeDirectionTemplate dir = check.availableMovement[selector];
				dir.color = ColorList[currentPrepare];
				dir.owner = check;
				check.availableMovement.RemoveAt(selector);
				check.prisonedMovement.Add(dir);
				tempResult = ArcadeList[check.badge + DirectionToInt(dir)];
				if(tempResult.order == 10) {
					tempResult.order -= 1;
					tempResult.isPioneer = true;
					prepare[currentPrepare].challenge.Add(tempResult.badge);
					tempResult.PrisonDirection(dir);
					isSuccess = true;
				}
			}
			if (isSuccess) {
				return tempResult;
			} else {
				return new ArcadeTemplate();
			}
		}
	}
	
	/// <summary>
	/// Gives the badge offset of a direction on the current board, using row-major numbering. With
	/// 4 columns: Top -4, Bottom +4, Left -1, Right +1, TopLeft -5, TopRight -3, BottomLeft +3,
	/// BottomRight +5. So badge 6 moving BottomRight reaches 11. Any other direction gives 0.
	/// </summary>
	public int DirectionToInt(ArcadeDirectionTemplate dir) {
		if(dir.direction == ArcadeDirection.Top) {
			return (int) -stageSize.x;
		} else if(dir.direction == ArcadeDirection.Bottom) {
			return (int) stageSize.x;
		} else if(dir.direction == ArcadeDirection.Left) {
			return -1;
		} else if(dir.direction == ArcadeDirection.Right) {
			return 1;
		} else if(dir.direction == ArcadeDirection.TopLeft) {
			return (int) -stageSize.x - 1;
		} else if(dir.direction == ArcadeDirection.TopRight) {
			return (int) -stageSize.x + 1;
		} else if(dir.direction == ArcadeDirection.BottomLeft) {
			return (int) stageSize.x - 1;
		} else if(dir.direction == ArcadeDirection.BottomRight) {
			return (int) stageSize.x + 1;
		}
		return 0;
	}
	#endregion
	
	/* ON USE PARAMETER*/
	public int solutionUsage;
	public int skipUsage;
	public int timeExtenderUsage;
	public int solutionNum;
	/// <summary>
	/// Requests served at the current difficulty. Once it reaches REPEAT_REQUIRED, the next request
	/// raises difficulty and restarts the count.
	/// </summary>
	public int repeatNum;
	/// <summary>
	/// Difficulty used by RequestGameStage. It is 10 at the start of a run, raised there to at most
	/// 19, and lowered after frenzy within 10 to 24.
	/// </summary>
	public int currentDifficulty;
	/// <summary>
	/// Stages requested this run, normal or frenzy. rdy passes it to LoadStage.
	/// </summary>
	public int total;
	public int challengeCount;
	/// <summary>
	/// Reset to 0 in prepareGameStage; RequestGameStage compares it with 200.
	/// </summary>
	public float pieceCount;
	/// <summary>
	/// Set to 2 by RequestGameStage for a challenge board and to 1 otherwise; RequestFrenzy always
	/// sets 1.
	/// </summary>
	public int mult = 1;
	public bool isFrenzy;
	public int frenzySessionCount;
	public int frenzyPieceCount;
	/// <summary>
	/// Seconds of frenzy left. Update ends frenzy when this reaches zero.
	/// </summary>
	public float currentFrenzyTime;
	public int frenzyNum;
	public int[] FRENZY_PIECE_REQUIRED = { 60, 100 };
	
	/// <summary>
	/// Starts an arcade run once the generator has buffered stages. It resets the board panels,
	/// plays the three tween groups in reverse, takes the first stage and updates play counts and
	/// achievements. It then loads the stage with an ARCADE_GAME_TIME (60 s) timer and schedules
	/// tweenCam.
	/// </summary>
	public void rdy() {
		GameObjectHelper.Instance.PiecePanel.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.DummyLinePanel.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.CheckerPanel.localScale = new Vector3(1, 1, 1);
		
		GameObjectHelper.Instance.PiecePanel.localPosition = new Vector3(750.0f, 1050.0f, 0.0f);
		GameObjectHelper.Instance.DummyLinePanel.localPosition = new Vector3(750.0f, 1050.0f, 0.0f);
		GameObjectHelper.Instance.CheckerPanel.localPosition = new Vector3(750.0f, 1050.0f, 0.0f);
		
		GameObjectHelper.Instance.SubDummyLinePanel.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.SubDummyLinePanel2.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.SubPiecePanel.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.SubPiecePanel2.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.SubCheckerPanel.localScale = new Vector3(1, 1, 1);
		GameObjectHelper.Instance.SubCheckerPanel2.localScale = new Vector3(1, 1, 1);
		
		GameObjectHelper.Instance.SubDummyLinePanel.localPosition = Vector3.zero;
		GameObjectHelper.Instance.SubDummyLinePanel2.localPosition = new Vector3(1125.0f, 0.0f, 0.0f);
		GameObjectHelper.Instance.SubPiecePanel.localPosition = Vector3.zero;
		GameObjectHelper.Instance.SubPiecePanel2.localPosition = new Vector3(1125.0f, 0.0f, 0.0f);
		GameObjectHelper.Instance.SubCheckerPanel.localPosition = Vector3.zero;
		GameObjectHelper.Instance.SubCheckerPanel2.localPosition = new Vector3(1125.0f, 0.0f, 0.0f);
		
		GameObjectHelper.Instance.ClearBoard0();
		GameObjectHelper.Instance.ClearBoard1();
		
		print("ARCADE READY :)");
		GameObjectHelper.Instance.White1Pos.enabled = GameObjectHelper.Instance.White2Pos.enabled = GameObjectHelper.Instance.White1Rot.enabled = GameObjectHelper.Instance.White2Rot.enabled = true;
		// The delays stagger the three groups, black at 0.15 s, grey at 0.3 s and white at 0.45 s,
		// each lasting 0.5 s.
		GameObjectHelper.Instance.White1Rot.delay = GameObjectHelper.Instance.White1Pos.delay = GameObjectHelper.Instance.White2Rot.delay = GameObjectHelper.Instance.White2Pos.delay = 0.45f;
		GameObjectHelper.Instance.White1Rot.duration = GameObjectHelper.Instance.White1Pos.duration = GameObjectHelper.Instance.White2Rot.duration = GameObjectHelper.Instance.White2Pos.duration = 0.5f;
		GameObjectHelper.Instance.White1Rot.PlayReverse();
		GameObjectHelper.Instance.White2Rot.PlayReverse();
		GameObjectHelper.Instance.White1Pos.PlayReverse();
		GameObjectHelper.Instance.White2Pos.PlayReverse();
		
		GameObjectHelper.Instance.Grey1Pos.enabled = GameObjectHelper.Instance.Grey2Pos.enabled = GameObjectHelper.Instance.Grey1Rot.enabled = GameObjectHelper.Instance.Grey2Rot.enabled = true;
		GameObjectHelper.Instance.Grey1Rot.delay = GameObjectHelper.Instance.Grey1Pos.delay = GameObjectHelper.Instance.Grey2Rot.delay = GameObjectHelper.Instance.Grey2Pos.delay = 0.3f;
		GameObjectHelper.Instance.Grey1Rot.duration = GameObjectHelper.Instance.Grey1Pos.duration = GameObjectHelper.Instance.Grey2Rot.duration = GameObjectHelper.Instance.Grey2Pos.duration = 0.5f;
		GameObjectHelper.Instance.Grey1Rot.PlayReverse();
		GameObjectHelper.Instance.Grey2Rot.PlayReverse();
		GameObjectHelper.Instance.Grey1Pos.PlayReverse();
		GameObjectHelper.Instance.Grey2Pos.PlayReverse();
		
		GameObjectHelper.Instance.Black1Pos.enabled = GameObjectHelper.Instance.Black2Pos.enabled = GameObjectHelper.Instance.Black1Rot.enabled = GameObjectHelper.Instance.Black2Rot.enabled = true;
		GameObjectHelper.Instance.Black1Rot.delay = GameObjectHelper.Instance.Black1Pos.delay = GameObjectHelper.Instance.Black2Rot.delay = GameObjectHelper.Instance.Black2Pos.delay = 0.15f;
		GameObjectHelper.Instance.Black1Rot.duration = GameObjectHelper.Instance.Black1Pos.duration = GameObjectHelper.Instance.Black2Rot.duration = GameObjectHelper.Instance.Black2Pos.duration = 0.5f;
		GameObjectHelper.Instance.Black1Rot.PlayReverse();
		GameObjectHelper.Instance.Black2Rot.PlayReverse();
		GameObjectHelper.Instance.Black1Pos.PlayReverse();
		GameObjectHelper.Instance.Black2Pos.PlayReverse();
		
		// RequestGameStage sets the stage fields on GameStageController and increments total
		// before LoadStage is called with total.
		Instance.RequestGameStage(false);
		
		// A retry does not count as a new play; it only clears the retry flag. Otherwise
		// arcadeCount rises, the progress achievements are incremented, each threshold reached
		// unlocks its achievement, and the data is saved.
		if(!GameObjectHelper.Instance.isRetrying) {
			GameData.Instance.data.arcadeCount+=1;
			Achievement.Increment(36, 1);
			Achievement.Increment(37, 1);
			Achievement.Increment(38, 1);
			
			if(GameData.Instance.data.arcadeCount >= 1) {
				Achievement.Unlock(35);
			}
			
			if(GameData.Instance.data.arcadeCount >= 20) {
				Achievement.Unlock(36);
			}
			
			if(GameData.Instance.data.arcadeCount >= 100) {
				Achievement.Unlock(37);
			}
			
			if(GameData.Instance.data.arcadeCount >= 500) {
				Achievement.Unlock(38);
			}
			
			GameData.Instance.Save();
		} else {
			GameObjectHelper.Instance.isRetrying = false;
		}
		
		GameStageController.Instance.LoadStage(Instance.total);
		GameStageController.Instance.currentStageTimes = 0.0f;
		GameStageController.Instance.stageTime = ARCADE_GAME_TIME;
		GameObjectHelper.Instance.HomeArcade.SetActive(false);
		// tweenCam runs 0.55 s later, after the longest tween delay of 0.45 s.
		GameObjectHelper.Instance.Invoke("tweenCam", 0.55f);
		
		// When the master flag is 1, the time extender's use is invoked 1.2 s into the run.
		if(GameData.Instance.data.timeExtenderMaster == 1){
			GameObjectHelper.Instance.timeExtender.Invoke("use", 1.2f);
		}
	}
	
	/// <summary>
	/// Manual skips DifficultyMapper, so prepare and stageSize keep their inspector values.
	/// BasedOnBoardSize draws path lengths from the difficulty up to its band's top and leaves the
	/// board size unchanged. arcade forces BasedOnDifficulty in any case.
	/// </summary>
	public enum GenerateMode {
		BasedOnDifficulty = 0,
		BasedOnBoardSize = 1,
		Manual = 2
	}
	
	/// <summary>
	/// PrioritizeLower makes GetNextMove choose middle steps through TraverseMaxOrder. RandomPick
	/// draws every step at random.
	/// </summary>
	public enum TraversingMode {
		RandomPick = 0,
		PrioritizeLower = 1
	}
	
}
