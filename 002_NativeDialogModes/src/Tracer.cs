/*
 * Records and replays checker movement. While recording, Update stores each checker's local
 * position and trace_dvel once per frame into fixed arrays of 400 frames. EncodeTraces turns them
 * into text and DecodeTraces reads text back. During playback Update applies one stored frame per
 * call and calls the end action after the last frame. Init must supply the checkers first, and the
 * static helpers act through the instance set in Awake.
 */
using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// Записывает или воспроизводит траектории перемещений шашек.
/// </summary>
public class Tracer : MonoBehaviour 
{
	/// <summary>
	/// Frames per checker; recording stops storing once this many frames are reached.
	/// </summary>
	const int max_frames = 400;

	static Tracer instance;
	public void Init(Checker[] newCheckers)
	{
		checkers = newCheckers;
		points = new Vector2[checkers.Length, max_frames];
		forces = new float[checkers.Length, max_frames];
	}
	
	/// <summary>
	/// Decodes the trace and starts playback from frame 0; by default every point is negated. It
	/// does nothing before Awake has run.
	/// </summary>
	public static void PlayRecord(string trace, Receiver action, bool upSideDown = true)
	{
		if (instance != null)
		{
			instance.frame = 0;
			instance.is_play = true;
			instance.DecodeTraces(trace, upSideDown);
			instance.endRecordAction = action;
		}
	}	
	
	public void StartRecord()
	{
		frameCount = 0;
		record = true;
	}
	
	/// <summary>
	/// Stores frame 0 only, so the encoded text holds exactly one point per checker.
	/// </summary>
	public static string RecordStartPosition()
	{
		if (instance != null)
		{
			instance.SetCurrentPosition(0);
			instance.frameCount = 1;
			return instance.EncodeTraces();
		}
		return null;
	}
	
	public void EndRecord()
	{
		record = false;
	}
	
	public static string GetLastRecord()
	{
		if (instance != null)
		{
			instance.EndRecord();
			return instance.EncodeTraces();
		}
		return null;
	}
	
	/// <summary>
	/// Each checker starts with "checker", followed by "x,y[,force];" per frame with up to three
	/// decimals. When the first and last frames match, only one point is written. Example: a
	/// checker resting at (1,2) gives "checker1,2;".
	/// </summary>
	public string EncodeTraces()
	{
		string traceString = string.Empty;
		if ( frameCount>0 && checkers != null) {
			for (int i = 0; i < checkers.Length; i++) {
				traceString += "checker";
				if ( points[ i , 0 ] == points[ i, frameCount - 1 ] ) {
					traceString += points[ i , 0 ].x.ToString("#0.###", CultureInfo.InvariantCulture) + "," + points[ i , 0 ].y.ToString("#0.###", CultureInfo.InvariantCulture) + ";";
				} else {
					for (int j = 0; j < frameCount; j++)
					{
						traceString += points[i, j].x.ToString("#0.###", CultureInfo.InvariantCulture) + "," + points[i, j].y.ToString("#0.###", CultureInfo.InvariantCulture);
						
						if (forces[i, j] != 0)
						{
							traceString += "," + forces[i, j].ToString("#0.###", CultureInfo.InvariantCulture);
						}
						
						traceString += ";";
					}
				}
			}
		}
		return traceString;
	}

	/// <summary>
	/// Splits on "checker", then on ';', then on parentheses, commas and spaces, so "(x, y)" text
	/// parses too. Each row is padded up to 400 frames with its last point, and recordFrameCount
	/// becomes the longest row.
	/// </summary>
	public void DecodeTraces(string traceString, bool upSideDown = true)
	{
		string[] separator = new string[1];
		separator[0] = "checker";
		
		string[] checkerStrings = traceString.Split(separator, StringSplitOptions.RemoveEmptyEntries);
		
		Vector2[,] newPoints = new Vector2[checkerStrings.Length, max_frames];
		float[,] newForces = new float[checkerStrings.Length, max_frames];
		for (int i = 0; i < checkerStrings.Length; i++)
		{
			string [] pointStrings = checkerStrings[i].Split(new char[]{';'},StringSplitOptions.RemoveEmptyEntries);
			int pointCount = Math.Min(pointStrings.Length, max_frames);
			for (int j = 0; j < pointCount; j++)
			{
				string [] words = pointStrings[j].Split( new char[] { '(', ',', ')', ' ' }, StringSplitOptions.RemoveEmptyEntries );
				// The negation turns a point 180° about the origin, e.g. (1,2) becomes (-1,-2).
				newPoints[i, j] = new Vector2(float.Parse(words[0], CultureInfo.InvariantCulture), float.Parse(words[1], CultureInfo.InvariantCulture)) * (upSideDown ? -1 : 1);
				newForces[i, j] = words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0;
			}
			for (int j = pointCount; j < max_frames && pointCount > 0; j++)
			{
				newPoints[i, j] = newPoints[i, (pointCount - 1)];
			}
			if (recordFrameCount < pointCount)
			{
				recordFrameCount = pointCount;
			}
		}
		points = newPoints;
		forces = newForces;
	}
	
	void Awake()
	{
		instance = this;
	}
	
	/// <summary>
	/// Zeroing trace_dvel after reading it keeps each impact in a single frame. A missing checker
	/// repeats its previous point.
	/// </summary>
	void SetCurrentPosition(int frameCount)
	{
		for (int i = 0; i < checkers.Length; i++) 
		{
			if (frameCount < max_frames)
			{
				if (checkers[i] != null)
				{
					points[i, frameCount]  = checkers[i].transform.localPosition;
					forces[i, frameCount] = checkers[i].trace_dvel;
					checkers[i].trace_dvel = 0;
				} else {
					if (frameCount > 0)
						points[i, frameCount] = points[i, frameCount - 1];
				}
			}
		}
	}
	
	void Update () 
	{
		if (record && checkers != null) 
		{
			SetCurrentPosition(frameCount);
			// The counter stops at max_frames, so later calls overwrite nothing and the encoded
			// trace ends at 400 frames.
			if (frameCount < max_frames) frameCount++;
		}
		
		if (is_play && checkers != null)
		{
			for (int i = 0; i < checkers.Length; i++) 
			{
				// Rows that the decoded trace does not have are skipped, so a trace with fewer
				// checkers leaves the extra checkers unmoved.
				if (checkers[i] != null && i < points.GetLength(0))
				{
					checkers[i].transform.localPosition = points[i, frame];
					
					if (forces[i, frame] != 0)
					{
						checkers[i].makeCollisionRotate(forces[i, frame]);
					}
				}
			}
			frame++;
			// Playback ends when the cursor reaches the longest decoded row.
			if (frame >= recordFrameCount)
			{
				is_play = false;
				if (endRecordAction != null)
				{
					endRecordAction();
				} else {
					Debug.Log("record ending error");
				}
			}
		}
	}

	/// <summary>
	/// Frames recorded so far; recordFrameCount is the playback length and frame is the playback
	/// cursor.
	/// </summary>
	private int frameCount;
	private int recordFrameCount;
	private int frame;
	private bool record;
	public bool is_play;
	private Receiver endRecordAction;

	private Checker[] checkers;

	Vector2[,] points;
	float[,] forces;
}
