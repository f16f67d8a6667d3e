/*
 * Shows the tournament winner screen with a title, the winner's name, the prize and an exit
 * button. txt_name and txt_prize are read only in Start, so they must be set before Start runs.
 * The exit button calls TournamentReflection.MakeReady and then opens the main menu, sliding in
 * from the left.
 */
using UnityEngine;

public class InterfaceTournamentWin : Interface
{
	// interface components
	public Label lb_winer;
	public Label lb_name;
	public Label lb_prize;

	public Label lb_back;

	public Sprite sp_face;
	public Sprite sp_checker;

	public string txt_name = string.Empty;
	public string link_face = string.Empty;
	public string txt_prize = string.Empty;

	void Start()
	{
		Interface.fromLeft = false;
		Interface.toLeft = false;

		animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
		animator.startFromLeft = Interface.fromLeft;
		
		// Any "@" in the localized win text is removed.
		lb_winer = CreateLabel(1, new Vector3(0, 0, 0), Localization.GetString("_WIN_GAME").Replace("@", string.Empty), 0.17f, TextAnchor.MiddleCenter, "label");

		lb_name = CreateLabel(2, new Vector3(0, 0, 0), txt_name, 0.1f, TextAnchor.MiddleCenter, "label");

		// The prize text is appended directly to the localized prefix.
		lb_prize = CreateLabel(4, new Vector3(0, 0, 0), Localization.GetString("_PRIZE") + txt_prize, 0.18f, TextAnchor.MiddleCenter, "label");

		// BACK
		lb_back = CreateLabel(7, new Vector3(0, 0, 0), Localization.GetString("_EXIT"), 0.1f, TextAnchor.MiddleCenter, "label");
		GameObject container_back = Utils.CreateGameObject(lb_back.transform, new Vector3(0, 0, 0), "lb_back");
		ButtonCollider.AddToObject(container_back, new Vector3(3, 1, 1), delegate {
			fromLeft = true;
			toLeft = false;
			TournamentReflection.MakeReady();
			InterfaceMainMenu.OpenMainMenu();
			SoundEffects.menuButton.Play();
		}, delegate(bool hover) {
			SetButtonColor(lb_back, hover);
		});

		UpdateAspect();

		is_started = true;
	}

	public override void Clear()
	{
		// The exit animation plays only when timeToStart is not negative. Otherwise the object is
		// destroyed at once.
		if (animator != null && animator.timeToStart >= 0) {
			animator.PlayToEnd(new Receiver(delegate {
				Destroy(gameObject);
			}), toLeft);
		} else {
			Destroy(gameObject);
		}
	}

	public override void UpdateAspect()
	{
		transform.localScale = Vector3.one * Interface.whk;
		lb_winer.transform.localPosition = new Vector3(0, -0.5f, -2);
		lb_name.transform.localPosition = new Vector3(0, -0.5f, -2);
		lb_prize.transform.localPosition = new Vector3(0, 0, -2);
		// LABEL BACK
		lb_back.transform.localPosition = new Vector3(0, 8 - Interface.wY / Interface.whk + 0.7f, -2);
	}

	void Update()
	{
	}
}
