/*
 * Runs the wait-for-opponent screen. Online, tm_wait starts at a random value in [-4, 4] and
 * counts down while GmMaster.waiting_op_uid is shorter than two characters. When it reaches
 * -tm0_waiting (-12), the server is asked for a bot, and sf handles the reply. Offline,
 * CheckToStart marks the local multiplayer state ready after 1.5 s. The back button and the back
 * label both go through ReturnToMainMenu.
 */
using UnityEngine;

/// <summary>
/// Wait enemy interface.	Отвечает за сцену ожидания оппонента
/// </summary>
public class InterfaceWaitEnemy : Interface
{
	public delegate void Action();
	/// <summary>
	/// A one-shot callback: ReturnToMainMenu runs it once and clears it, and opens the main menu
	/// only when it is null.
	/// </summary>
	public static InterfaceWaitEnemy.Action action_back = null;

	private Label backLabe = null;

	private Label waitLabe = null;

	private float anim_dots_delay = 2;

	private static ServerResponseDelegate se = delegate(string jsonString) {
		Debug.Log(jsonString);
	};

	public static float tm_wait = 0f;
	private float tm_anim_dots = 0f;
	public static bool is_freezed = false;

	public static float tm0_waiting = 12;
	/// <summary>
	/// Acts only while no game master exists and an online request is pending. A reply with more
	/// than three ':'-separated parts becomes the bot's perfocard and starts a bot game. Otherwise
	/// tm_wait goes to 4, so the next request comes after 16 s more waiting.
	/// </summary>
	private static ServerResponseDelegate sf = delegate(string jsonString) {
		if (GmMaster.ins == null && GmMaster.is_wait_online_request) {
			string[] strs = jsonString.Split(':');
			Debug.Log("Cyborg jsonString(" + strs.Length + "): " + jsonString);
			if (strs.Length > 3) {
				Cyborg.perfocard = jsonString;
				Cyborg.is_use_perfocard = true;
				GmMaster.StartNetBotGame();
			} else {
				tm_wait = 4;
			}
		}
	};

	public static void MakeFreezed(bool _is)
	{
		// Resets the countdown to 5, so another summon needs 17 s of waiting (5 down to -12).
		tm_wait = 5;
	}

	void Start()
	{
		Interface.fromLeft = true;
		Interface.toLeft = true;

		if (World.useInternet) {
			// Example: a Random.value of 0.25 gives -2, so the first summon comes after 10 s.
			tm_wait = (Random.value * 2 - 1) * 4;
		}

		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = toLeft;

		is_freezed = false;

		waitLabe = CreateLabel(2, new Vector3(-0.6f, -1.7f, 0), Localization.GetString("_WAIT_OPPONENT"), 0.12f, TextAnchor.MiddleCenter);
		float wX = waitLabe.labelMesh.renderer.bounds.size.x;

		backLabe = CreateLabel(8, Vector3.zero, Localization.GetString("_BACK_GAME"), 0.1f, TextAnchor.MiddleCenter);
		GameObject container = Utils.CreateGameObject(backLabe.transform, new Vector3(0, 0, 0), "button_wifi");
		ButtonCollider.AddToObject(container, new Vector3(6, 1, 1) * 1.6f, ReturnToMainMenu, delegate(bool hover) {
			SetButtonColor(backLabe, hover);
		});

		UpdateAspect();

		if (!World.useInternet)
			Invoke("CheckToStart", 1.5f);
		is_started = true;
	}

	private void CheckToStart()
	{

		// Ready is requested only if the state is not already ReadyToGame.
		if (ChordComponent.currentMultiplayerState != ChordComponent.GameState.ReadyToGame) {
			ChordComponent.ReadyToGame(true);
		}
	}

	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * Interface.whk;

		backLabe.transform.localPosition = new Vector3(0, 10.4f - Interface.wY / Interface.whk, 0);

		waitLabe.SetSize(Interface.is_wide ? 0.16f : 0.12f);
		// ANIM WAIT DOTS

		float wX = waitLabe.labelMesh.renderer.bounds.extents.x / Interface.whk;
		for (int i = 0; i < 3; i++) {
			Rotator.Show(waitLabe.gameObject, new Vector3(wX + 0.55f, 0.15f, 0), 0.21f);
		}
	}

	public override void Clear()
	{
		Rotator.Hide();
		if (animator != null) {
			// If the animator is still playing, the object is destroyed at once instead of waiting
			// for an exit animation.
			if (animator.IsPlaying()) {
				Destroy(gameObject);
			} else {
				animator.PlayToEnd(new Receiver(delegate {
					Destroy(gameObject);
				}), toLeft);
			}
		} else {
			Destroy(gameObject);
		}
	}

	public void Update()
	{
		if (World.BackButtonPressed(BackButtonEnabled)) {
			ReturnToMainMenu();
		}

		if (World.useInternet && ConnectionManager.IsConnected == false) {
			toLeft = true;
			fromLeft = false;
			Interface.Create<InterfaceMainMenu>(true);
		}

		// WIFI ONLINE, SUMMON CYBORG
		if(GmMaster.waiting_op_uid.Length < 2)
			tm_wait -= Time.deltaTime;

		// The huge value stops repeated requests until sf resets tm_wait.
		if (tm_wait <= -tm0_waiting && !is_freezed) {
			tm_wait = 999999;
			ServerOperations.SummonCyborg(sf);
		}
	}

	private void ReturnToMainMenu()
	{
		SoundEffects.menuButton.Play();
		toLeft = true;
		bool is_leave = false;
		if (World.useInternet) {
			// Online, leaving always follows the server notice. Offline, the screen is left only
			// if the state actually moved off ReadyToGame.
			ServerOperations.SendToServerReadyToBattleStatus(false, se);
			is_leave = true;
		} else {
			ChordComponent.ReadyToGame(false);
			if (ChordComponent.currentMultiplayerState != ChordComponent.GameState.ReadyToGame)
				is_leave = true;
		}

		if (is_leave) {
			if (action_back != null) {
				action_back();
				action_back = null;
			} else {
				Interface.fromLeft = false;
				InterfaceMainMenu.OpenMainMenu();
			}
		}
	}
}
