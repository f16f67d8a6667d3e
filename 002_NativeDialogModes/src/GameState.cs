/*
 * Three zero-based enums: the kind of player, the room a game runs in, and the turn's waiting
 * phase.
 */
using UnityEngine;



public enum PlayerType
{
	player = 0,
	wifi,
	AI
}

public enum GameRoom
{
	map = 0,
	friend,
	tour,
	p2p_local,
	groupplay,
	hz
}

public enum GameState
{
	none = 0,
	waitDisposition,
	readyToMove,
	waitEnemyTurn,
	waitTurnEnding,
	waitNextRound
}
