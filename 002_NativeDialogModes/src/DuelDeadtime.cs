using UnityEngine;

/// <summary>
/// Time limit of a tournament duel. NetGame.Start arms it for a tournament game; when the time
/// runs out while the duel is still being played, the callback gives the duel up (the opponent is
/// told we left), so a stalled duel cannot hold up the tournament round.
/// The limit lives on an object under the game, so it goes when the game is stopped, and it
/// stands down once the game has finished: a duel that has a result has no time limit.
/// </summary>
public class DuelDeadtime : MonoBehaviour
{
	/// <summary>
	/// Five minutes. A duel is two rounds of turns of at most 20 seconds each (TimerCounter), the
	/// opponent's turn is awaited up to 40 seconds (NetGame.CheckState); five minutes leaves room
	/// for a long duel of about seven full exchanges and only cuts off one that has stalled.
	/// </summary>
	public const float DUEL_TIME = 300f;

	static DuelDeadtime ins;

	Receiver on_deadtime;
	float tm_left;

	/// <summary>
	/// Starts the limit for the current game; a limit armed before is dropped.
	/// </summary>
	public static void MakeActive(Receiver _on_deadtime)
	{
		if (ins != null)
		{
			Destroy(ins.gameObject);
		}

		Transform host = GmMaster.ins != null ? GmMaster.ins.transform : null;
		ins = Utils.Create<DuelDeadtime>(host, "DuelDeadtime");
		ins.on_deadtime = _on_deadtime;
		ins.tm_left = DUEL_TIME;
	}

	void Update()
	{
		if (GmMaster.ins == null || GmMaster.ins.is_finished)
		{
			Destroy(gameObject);
			return;
		}

		tm_left -= Time.deltaTime;
		if (tm_left <= 0)
		{
			// Fires once: the object is gone after this frame.
			Receiver action = on_deadtime;
			on_deadtime = null;
			Destroy(gameObject);
			if (action != null)
			{
				action();
			}
		}
	}
}
