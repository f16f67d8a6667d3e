/*
 * Runs a tutorial match. Awake builds two players that are each other's enemy, clears existing
 * checkers and attaches a training finger. StartGame loads the training checkers and gives the
 * move to player A. Update polls every frame: after a turn ends and
 * CheckManager.IsFuckinShevelyaten returns false, it reads the balance. If the second entry is
 * zero, the tutorial is saved as done and closed after one second. Otherwise the finger is shown
 * again.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainingGame : GmMaster
{
	public static void Create()
	{
		TrainingGame.instance = GmMaster.Create<TrainingGame>();
	}

	private void Awake()
	{
		MainCamera.Adapt();
		if (Interface.currentInterface != null && Interface.currentInterface is InterfaceProfile)
		{
			Interface.toLeft = true;
		}
		Generator.NextColor();
		this.playerA = new PlayerInfo(Generator.GetAPlayerColor(), "dummy", PlayerType.player, -1);
		this.playerB = new PlayerInfo(Generator.GetBPlayerColor(), "dummy", PlayerType.player, -1);
		this.playerA.enemy = this.playerB;
		this.playerB.enemy = this.playerA;
		CheckManager.DestroyCheckers();
		this.finger = Utils.Create<TrainingFinger>(base.transform, "training");
		this.finger.checkerColor = this.playerA.pl_color;
		this.finger.enemyColor = this.playerB.pl_color;
	}

	public static void StartGame()
	{
		if (TrainingGame.instance != null)
		{
			TrainingGame.instance.RestartGame();
		}
	}

	private void RestartGame()
	{
		TextEffect.Play(Localization.GetString("_NOW_YOU"), Color.white, true, false, false, false);
		CheckManager.checkers = Generator.LoadTraining(base.transform, this.playerA, this.playerB);
		this.currentPlayer = this.playerA;
		this.state = GameState.readyToMove;
	}

	private void CheckState()
	{
		// Nulling finger at completion makes this return early on later frames, so the completion
		// branch runs once.
		if (this.finger == null || this.finger.showed)
		{
			return;
		}
		if (this.state == GameState.waitTurnEnding && !CheckManager.IsFuckinShevelyaten())
		{
			int[] balance = CheckManager.GetBalance(new PlayerInfo[]
			{
				this.playerA,
				this.playerB
			});
			// Checkers are destroyed in both branches, after the balance has been read from them.
			CheckManager.DestroyCheckers();
			if (balance[1] == 0)
			{
				this.finger = null;
				Settings.NeedShowTraining = false;
				Settings.Save();

				FacebookComponent.LogEvent("fb_mobile_tutorial_completion", new Dictionary<string, string> { { "fb_success", "1" }, { "fb_content_id", "guide ended" } });

				SoundEffects.win.Play(1f);
				TextEffect.Play(Localization.GetString("_END_TRAINING"), Color.white, true, false, false, false);
				// Invoke finds the method by its name string, so renaming EndTraining would break
				// this call without any error.
				base.Invoke("EndTraining", 1f);
				return;
			}
			this.finger.Show();
			this.state = GameState.readyToMove;
		}
	}

	public void EndTraining()
	{
		MainCamera.Remove(new Receiver(delegate
		{
			// The object is destroyed inside the camera's removal callback, and resultAction is
			// called after Remove returns.
			Object.Destroy(base.gameObject);
		}), false);
		if (TrainingGame.resultAction != null)
		{
			TrainingGame.resultAction();
		}
	}

	private void Update()
	{
		this.CheckState();
	}

	public static TrainingGame instance;

	private TrainingFinger finger;

	public static Receiver resultAction;
}
