using UnityEngine;

/// <summary>
/// The computer opponent's smiles. While a bot is alive it now and then answers what happens (a
/// round starts, a turn ends, the player sends a smile) with a smile through SmileManager; with no bot
/// (two players on one device) every call does nothing.
/// </summary>
public class CyborgEmotions
{
	static int last_own_points = 0;
	static int last_enemy_points = 0;

	static readonly SmileManager.SmileNames[] greetings = {
		SmileManager.SmileNames.smile, SmileManager.SmileNames.wink, SmileManager.SmileNames.language
	};
	static readonly SmileManager.SmileNames[] joys = {
		SmileManager.SmileNames.laughter, SmileManager.SmileNames.smile, SmileManager.SmileNames.wink, SmileManager.SmileNames.love
	};
	static readonly SmileManager.SmileNames[] sorrows = {
		SmileManager.SmileNames.crying, SmileManager.SmileNames.anger, SmileManager.SmileNames.offense, SmileManager.SmileNames.fear
	};

	/// <summary>
	/// Called by Cyborg.Rise: a new bot starts with no score remembered.
	/// </summary>
	public static void Reset()
	{
		last_own_points = 0;
		last_enemy_points = 0;
	}

	public static void HappenRoundStart()
	{
		if (!Cyborg.Alive()) return;
		RememberPoints();
		if (Random.value < 0.3f)
		{
			Say(Pick(greetings));
		}
	}

	/// <summary>
	/// After each shot: glad when it knocked out the player's pieces, upset when it lost its own.
	/// </summary>
	public static void HappenTurn()
	{
		if (!Cyborg.Alive()) return;
		PlayerInfo me = Cyborg.Player;
		if (me == null || me.enemy == null) return;

		// A side's points are what it knocked off the board.
		int gained = me.AllPoints - last_own_points;
		int lost = me.enemy.AllPoints - last_enemy_points;
		RememberPoints();

		if (gained > 0 && lost <= 0)
		{
			if (Random.value < 0.4f) Say(Pick(joys));
		}
		else if (lost > 0 && gained <= 0)
		{
			if (Random.value < 0.4f) Say(Pick(sorrows));
		}
		else if (gained > 0 && lost > 0)
		{
			if (Random.value < 0.25f) Say(SmileManager.SmileNames.amaze);
		}
		else if (Random.value < 0.04f)
		{
			Say((SmileManager.SmileNames)Random.Range(0, SmileManager.SMILES_COUNT));
		}
	}

	/// <summary>
	/// The player sent a smile: the bot mostly answers in kind.
	/// </summary>
	public static void HappenSmileCome(SmileManager.SmileNames smile)
	{
		if (!Cyborg.Alive()) return;
		if (Random.value > 0.7f) return;

		SmileManager.SmileNames answer;
		switch (smile)
		{
			case SmileManager.SmileNames.love:
				answer = (Random.value < 0.5f) ? SmileManager.SmileNames.love : SmileManager.SmileNames.smile;
				break;
			case SmileManager.SmileNames.offense:
			case SmileManager.SmileNames.anger:
				answer = (Random.value < 0.5f) ? SmileManager.SmileNames.anger : SmileManager.SmileNames.offense;
				break;
			case SmileManager.SmileNames.language:
				answer = (Random.value < 0.5f) ? SmileManager.SmileNames.language : SmileManager.SmileNames.laughter;
				break;
			case SmileManager.SmileNames.crying:
			case SmileManager.SmileNames.fear:
				answer = (Random.value < 0.5f) ? SmileManager.SmileNames.laughter : SmileManager.SmileNames.wink;
				break;
			case SmileManager.SmileNames.laughter:
			case SmileManager.SmileNames.amaze:
				answer = (Random.value < 0.5f) ? SmileManager.SmileNames.amaze : SmileManager.SmileNames.laughter;
				break;
			default:
				answer = (Random.value < 0.5f) ? smile : SmileManager.SmileNames.wink;
				break;
		}
		Say(answer);
	}

	static void RememberPoints()
	{
		PlayerInfo me = Cyborg.Player;
		if (me == null) return;
		last_own_points = me.AllPoints;
		last_enemy_points = (me.enemy != null) ? me.enemy.AllPoints : 0;
	}

	static SmileManager.SmileNames Pick(SmileManager.SmileNames[] from)
	{
		return from[Random.Range(0, from.Length)];
	}

	/// <summary>
	/// Shows the smile as the opponent's; one at a time.
	/// </summary>
	static void Say(SmileManager.SmileNames smile)
	{
		if (SmileManager.ins == null || SmileManager.ins.show_smile_index > -1) return;
		SmileManager.ShowByName(smile.ToString());
	}
}
