/*
 * Callback type that receives a finished tactic as an array of 2D vectors.
 */
using UnityEngine;

public delegate void TacticCompleteDelegate(Vector2[] _tactic);
