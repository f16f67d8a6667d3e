/*
 * Builds checker layouts for a board game and keeps the level catalogue they come from. initiate
 * fills a fixed array of MapStruct slots from grid matrices, turning cells equal to O or E into
 * player-one and player-two position lists. ArrangeMaps, which CallOnMapsArrange calls with
 * catalogue strings, reorders those maps by name, sets their bets and reads paywall entries.
 * LoadDisposition fetches a map through map(int), shuffles its positions and spawns Checker
 * objects for both players, while Generate and LoadTraining spawn layouts without a map. Static
 * fields such as currentLevel, currentColorPair, the map counts and __paywall_bound are shared
 * state that NextLevel, LiftByPaywalls and UnlockTreshold read and advance.
 */
using UnityEngine;

public class Generator
{
	/// <summary>
	/// Number of colour pairs; colorPairs holds two entries per pair, so its 20 entries give pairs
	/// 0 to 9.
	/// </summary>
	const int cnt_colors = 10;
    /// <summary>
    /// Cell values in a layout matrix: cells equal to O go to player one's list and cells equal to
    /// E to player two's; any other value is skipped.
    /// </summary>
    const int O = 1;
    const int E = 2;
    /// <summary>
    /// Capacity of the maps array; initiate fills 161 slots, and the rest stay default structs with
    /// null position arrays and v_idx 0 until ArrangeMaps renumbers them.
    /// </summary>
    public const int mx_maps = 200;
	/// <summary>
	/// Shared level and colour cursors; NextLevel and NextColor advance them with wrap-around, and
	/// initiate seeds both randomly.
	/// </summary>
	public static int currentLevel = 0, currentColorPair = 0;
    public static int[] available_maps;
    /// <summary>
    /// Piece sizes by spawn order in LoadDisposition; both players use the same sequence, so
    /// checker k on either side gets size[k]. It holds 12 entries.
    /// </summary>
    static int[] size = {3,3,1,1,2,2,2,2,1,3,2,1};
	/// <summary>
	/// Pair k is stored at entry 2k for player A and entry 2k + 1 for player B.
	/// </summary>
	static readonly Color[] colorPairs = {
        new Color32(255, 56, 36, 255), new Color32(250, 180, 50, 255),
        new Color32(54, 207, 115, 255), new Color32(255, 33, 27, 255),
        new Color32(0, 154, 235, 255), new Color32(160, 50, 58, 255),
        new Color32(91, 72, 97, 255), new Color32(250, 180, 47, 255),
        new Color32(1, 194, 183, 255), new Color32(255, 96, 38, 255),
        new Color32(255, 33, 27, 255), new Color32(0, 154, 235, 255),
        new Color32(250, 180, 50, 255), new Color32(0, 154, 235, 255),
        new Color32(250, 180, 50, 255), new Color32(54, 207, 115, 255),
        new Color32(1, 193, 190, 255), new Color32(91, 72, 97, 255),
        new Color32(1, 193, 190, 255), new Color32(158, 49, 57, 255)
	};
    public static void NextColor()
    {
        // Wraps into 0..9, so 9 becomes 10 and then 0.
        currentColorPair++;
        while (currentColorPair >= cnt_colors)
        {
            currentColorPair -= cnt_colors;
        }
    }
    public static Color GetAPlayerColor()
    {
        // Pair 3 reads entry 6 here and entry 7 in GetBPlayerColor.
        return colorPairs[currentColorPair * 2];
    }
    public static Color GetBPlayerColor()
    {
        return colorPairs[currentColorPair * 2 + 1];
    }
	Color FromColor32(int r, int g, int b)
	{
		return new Color(r/255.0f, g/255.0f, b/255.0f);
	}

	/// <summary>
	/// Piecewise curve over _lpos built from sine quarter-waves, continuous at each joint: it rises
	/// from 0 to 1 on [0, e1), falls from 1 to e1l up to the midpoint of e1 and e2, rises from e1l
	/// to e2h up to e2, falls from e2h to 0 up to 1, and returns 0 from 1 on. It needs 0 &lt; e1
	/// &lt; e2 &lt; 1, otherwise a segment width is zero. Example: e1 = 0.2, e2 = 0.6, _lpos = 0.3
	/// gives m = 0.5 and sin(π) = 0, so e1l + (1 - e1l) * 0.5.
	/// </summary>
	public static float GetBumpLine(float _lpos, float e1, float e2, float e1l, float e2h)
	{
        float _pos = 0;
        float c = e1;
        float d = (e1 + e2) * .5f;
        float e = e2;
        float f = Mathf.PI / 2;
        if (_lpos < 0) {
            // Negative input gives a wobble of amplitude 0.4 instead of zero, e.g. _lpos = -0.25
            // gives sin(-0.525π) * 0.4, about -0.4.
            _pos = Mathf.Sin(_lpos * Mathf.PI * 2.1f) * .4f;
        } else {
            if (_lpos < c) {
                //up_line 0-1
                float m = _lpos / (c - 0);
                _pos = Mathf.Sin(m * f);
            } else if (_lpos < d) {
                //middle_line 1-2
                float m = (_lpos - c) / (d - c);
                // At m = 0 the sine term is sin(π/2) = 1, giving 1; at m = 1 it is sin(3π/2) = -1,
                // giving e1l, so this segment joins the rising one without a jump.
                _pos = e1l + (1 - e1l) * ((Mathf.Sin((1 + m * 2) * f)) * .5f + .5f);
            } else if (_lpos < e) {
                //middle_line 2-3
                float m = (_lpos - d) / (e - d);
                // sin((2m - 1)π/2) runs from -1 to 1, so the value climbs from e1l at d to e2h at
                // e.
                _pos = e1l + (e2h - e1l) * ((Mathf.Sin((m * 2 - 1) * f)) * .5f + .5f);
            } else if (_lpos < 1){
                //down_line 3-4
                float m = (_lpos - e) / (1 - e);
                // Starts at e2h and ends at 0 as _lpos reaches 1.
                _pos = e2h * ((Mathf.Sin((1 + m * 2) * f)) * .5f + .5f);
            } else {
                
            }
        }
		return _pos;
	}

    /// <summary>
    /// Two-piece profile: a sine quarter-wave from 0 up to h1 on [0, e1), then a parabola h1 - m²
    /// with m measured from e1 to e2. Negative input returns 0, and nothing clamps the second
    /// piece, so at _lpos = e2 it reaches h1 - 1 and keeps falling beyond. Example: e1 = 0.5, e2 =
    /// 1, h1 = 1.2, _lpos = 0.75 gives m = 0.5 and 1.2 - 0.25 = 0.95.
    /// </summary>
    public static float GetOutLine(float _lpos, float e1, float e2, float h1)
    {
        float _pos = 0;
        float f = Mathf.PI / 2;
        if (_lpos < 0)
        {
        } else {
            if (_lpos < e1) {
                float m = _lpos / e1;
                _pos = (Mathf.Sin(m * f) * h1);
            } else {
                float m = (_lpos - e1) / (e2 - e1);
                _pos = (h1 - (m*m));
            }
        }
        return _pos;
    }

    /// <summary>
    /// Fixed layout of one size-2 checker per player, mirrored across the board centre at y = -2.2
    /// and y = 2.2.
    /// </summary>
    public static Checker[] LoadTraining(Transform parent, PlayerInfo playerA, PlayerInfo playerB)
    {
        Checker[] checkers = new Checker[2];
        checkers[0] = Utils.Create<Checker>(parent, new Vector3(0, -2.2f, 0), "checker");
        checkers[0].player = playerA;
        checkers[0].size = 2;
        checkers[1] = Utils.Create<Checker>(parent, new Vector3(0, 2.2f, 0), "checker");
        checkers[1].player = playerB;
        checkers[1].size = 2;

        return checkers;
    }

	/// <summary>
	/// Random layout without map data: picks count distinct cells in an 8 by 3 block for player A
	/// and puts player B on the cells mirrored through the origin. The result holds A's checkers
	/// first, then B's in the same order.
	/// </summary>
	public static Checker[] Generate(Transform parent, PlayerInfo playerA, PlayerInfo playerB, int count = 8)
	{
		Checker[] checkers = new Checker[count * 2];
		
		int[] x = new int[count];
		int[] y = new int[count];
		// Rejection sampling: i only advances when the new cell differs from every earlier one, so
		// count must not exceed the 24 available cells or the loop cannot finish.
		for (int i = 0; i < count;)
		{
			x[i] = Random.Range(0, 8);
			y[i] = Random.Range(0, 3);
			bool isConflict = false;
			for (int j = 0; j < i; j++)
			{
				if (x[j] == x[i] && y[j] == y[i])
				{
					isConflict = true;
					break;
				}
			}
			if (!isConflict) i++;
		}
		
		for (int i = 0; i < count; i++)
		{
            // Cell (x, y) maps to world (x - 3.5, y - 3.5), putting player A in the three lowest
            // rows of an 8 by 8 board centred on the origin.
            checkers[i] = Utils.Create<Checker>(parent, new Vector3(x[i]-4+.5f, y[i]*1-4+.5f, 0), "checker");
			checkers[i].player = playerA;
			// Sizes rise with index in thirds: with count 8 the integer division i*3/8 gives
			// 0,0,0,1,1,1,2,2, so sizes 1,1,1,2,2,2,3,3.
			checkers[i].size = i * 3 / count + 1;
		}
		
		for (int i = count; i < count * 2; i++)
		{
            // Negating the whole vector reflects A's cell through the origin, e.g. A at (-3.5,
            // -3.5) puts B at (3.5, 3.5).
            checkers[i] = Utils.Create<Checker>(parent, -new Vector3(x[i - count]-4+.5f, y[i - count]-4+.5f, 0), "checker");
			checkers[i].player = playerB;
			checkers[i].size = (i - count) * 3 / count + 1;
		}

		return checkers;
	}

    /// <summary>
    /// Spawns both players' checkers for one map. In debug play mode with a fixed board, positions
    /// and sizes come from the Cyborg arrays; otherwise positions come from map(dispositionNum),
    /// are shuffled, and take sizes from the size table. Player A fills the first cnt_c1 slots of
    /// the result and player B the rest, and each checker's index equals its slot.
    /// </summary>
    public static Checker[] LoadDisposition(Transform parent, PlayerInfo playerA, PlayerInfo playerB, int dispositionNum = 0)
    {
        int cnt_poses = 0, cnt_c1 = 0, cnt_c2 = 0, i;
        // 64-cell board matrix, filled only on the fixed-board path; on the map path it stays
        // zero, so the two scanning loops below add no positions.
        int[] dc = new int[64];

        // When A is an AI and B a human player, the two are swapped so the human takes the
        // player-one positions.
        if (playerA != null && playerB != null && playerA.type == PlayerType.AI && playerB.type == PlayerType.player)
        {
            PlayerInfo bufferPlayer = playerB;
            playerB = playerA;
            playerA = bufferPlayer;
        }

        MapStruct extend_level = map(dispositionNum);
        Debug.Log("dispositionNum: " + dispositionNum + "   " + extend_level.name);

        if (Cyborg.is_debug_playmode && Cyborg.is_fixed_board)
        {
            for(i = 0; i < 64; i++) 
            {
                dc[i] = Cyborg.levelDisposition[i];
                if (dc[i] == O)
                {
                    cnt_c1++;
                }
                if (dc[i] == E)
                {
                    cnt_c2++;
                }
            }
        } else
        {
            cnt_c1 = extend_level.p1_poses.Length;
            cnt_c2 = extend_level.p2_poses.Length;
        }

        Checker[] checkers = new Checker[cnt_c1 + cnt_c2];
        Vector2[] poses = new Vector2[cnt_c1 + cnt_c2];
        int[] randoms = new int[cnt_c1 + cnt_c2];

        cnt_poses = 0;
        for (i = 0; i < 64 ; i++)
        {
            if (dc[i] == O)
            {
                // Cell i maps to column 7 - i % 8 and row 7 - i / 8, so the matrix is read with
                // both axes reversed; e.g. i = 10 gives (5, 6).
                poses[cnt_poses] = new Vector2(7 - i % 8, 7 - i/8);
                cnt_poses++;
            }
        }

        if( !(Cyborg.is_debug_playmode && Cyborg.is_fixed_board) )
        {
            // One random target in [0, cnt_c1) per slot; the same array drives player B's shuffle
            // further down, so both sides go through the same swap sequence.
            for (i = 0; i < randoms.Length; i++) randoms[i] = Random.Range(0, cnt_c1);
            for (i = 0; i < cnt_c1; i++) poses[i] = extend_level.p1_poses[i];
            // Each slot i swaps with slot randoms[i], so the fixed size sequence lands on
            // different squares on each load.
            for(i = 0; i < cnt_c1; i++) {
                Vector2 b = poses[i];
                poses[i] = poses[randoms[i]];
                poses[randoms[i]] = b;
            }
        }
        
        for (i = 0; i < cnt_c1; i++)
        {
            checkers[i] = Utils.Create<Checker>(parent, new Vector3(poses[i].x - 4 + .5f, poses[i].y * 1 - 4 + .5f, 0), "checker_" + i);
            checkers[i].player = playerA;
            checkers[i].index = i;
            // Sizes follow spawn order from the size table and are replaced by
            // Cyborg.checks_a_size on the fixed-board path.
            checkers[i].size  = size[i];
            if( Cyborg.is_debug_playmode && Cyborg.is_fixed_board )
            {
                checkers[i].size = Cyborg.checks_a_size[i];
            }
        }

        cnt_poses = 0;
        // Player B's cells are collected from index 63 downward, the reverse of player A's scan.
        for (i = 63; i >= 0; i--)
        {
            if (dc[i] == E)
            {
                poses[cnt_poses] = new Vector2(7 - i % 8, 7 - i / 8);
                cnt_poses++;
            }
        }
        if (!(Cyborg.is_debug_playmode && Cyborg.is_fixed_board))
        {
            // The map path overwrites whatever the scan left in poses with player two's map
            // positions before shuffling.
            for (i = 0; i < cnt_c2; i++) poses[i] = extend_level.p2_poses[i];
            for (i = 0; i < cnt_c2; i++)
            {
                Vector2 b = poses[i];
                poses[i] = poses[randoms[i]];
                poses[randoms[i]] = b;
            }
        }
        for (i = cnt_c1; i < cnt_c1 + cnt_c2; i++)
		{
			// poses is read from 0 while the checker slot starts at cnt_c1, so B's k-th position
			// and size go to checker cnt_c1 + k.
			checkers[i] = Utils.Create<Checker>(parent, new Vector3(poses[i - cnt_c1].x-4+.5f, poses[i - cnt_c1].y-4+.5f, 0), "checker_" + i);
			checkers[i].player = playerB;
            checkers[i].index = i;
            checkers[i].size  = size[i - cnt_c1];
            if (Cyborg.is_debug_playmode && Cyborg.is_fixed_board)
            {
                checkers[i].size = Cyborg.checks_b_size[i - cnt_c1];
            }
        }
        return checkers;
	}

    public static void NextLevel()
    {
        // Jumps ahead by up to 30% of maps plus paywalls, then wraps by cnt_maps alone. Example:
        // 66 maps, 4 paywalls and Random.value 0.5 give (int)10.5 = 10.
        currentLevel += (int)(0.3f * Random.value * cnt_maps_walls);
        while (currentLevel >= cnt_maps)
        {
            currentLevel -= cnt_maps;
        }
    }

    /// <summary>
    /// Map count plus paywall count, the range that initiate and NextLevel draw from.
    /// </summary>
    public static int cnt_maps_walls
    {
        get
        {
            return cnt_maps + cnt_paywalls;
        }
    }
    /// <summary>
    /// __cnt_arr_maps counts maps matched by ArrangeMaps; __cnt_maps counts maps added and is also
    /// the next free slot in maps.
    /// </summary>
    static int __cnt_arr_maps = 0;
    static int __cnt_maps = 0;
    /// <summary>
    /// Prefers the arranged count when ArrangeMaps matched any map, otherwise the added count, and
    /// 0 if neither is set.
    /// </summary>
    public static int cnt_maps
    {
        get
        {
            int cnt = 0;
            if( __cnt_arr_maps  > 0)
            {
                cnt = __cnt_arr_maps;
            } else
            if (__cnt_maps > 0) {
                cnt = __cnt_maps;
            }
            return cnt;
        }
    }

    public static int cnt_paywalls = 0;
    static MapStruct[] maps = new MapStruct[mx_maps];
    /// <summary>
    /// One playable layout: p1_poses and p2_poses are board coordinates, v_idx is the display-order
    /// index that map(int) looks up, and is_arranged marks maps named in the last arrangement
    /// string.
    /// </summary>
    public struct MapStruct
    {
        public int pass_wins;
        public int bet2play;
        public Vector2[] p1_poses;
        public Vector2[] p2_poses;
        public string name;
        public int v_idx;
        public bool is_arranged;
    }
    public static bool is_maps_arranged = false;
    /// <summary>
    /// Resolves an index in three steps. A negative mi returns the first map whose player-one list
    /// has -mi positions; otherwise, or when none matches, the first map whose v_idx equals mi;
    /// failing both, the raw slot with mi clamped to 0..199. Example: map(-12) returns the first
    /// map with exactly 12 player-one positions.
    /// </summary>
    public static MapStruct map(int mi)
    {
        foreach (MapStruct mss in maps)
        {
            if(mi < 0) { 
                if (mss.p1_poses != null)
                {
                    if (mss.p1_poses.Length == (-mi))
                    {
                        return mss;
                    }
                }
            }
        }
        foreach (MapStruct mss in maps)
        {
            if (mss.v_idx == mi)
            {
                return mss;
            }
        }
        if (mi < 0) { mi = 0; }
        if (mi > maps.Length - 1) { mi = maps.Length - 1; }
        return maps[mi];
    }

    /// <summary>
    /// Returns the first map whose name equals mname; an empty name or no match logs an error and
    /// returns slot 0.
    /// </summary>
    public static MapStruct map(string mname)
    {
        if (mname.Length > 0)
        {
            foreach (MapStruct mss in maps)
            {
                if (mname.Equals(mss.name))
                {
                    return mss;
                }
            }
        }
        Debug.LogError("Map not found!");
        return maps[0];
    }

    public static PaywallStruct[] pwalls = new PaywallStruct[0];
    /// <summary>
    /// One paywall entry: order is compared with map indexes in LiftByPaywalls and UnlockTreshold,
    /// position is order plus the entry's own index, bet is the entry's third field, and is_opened
    /// records whether the paywall is open.
    /// </summary>
    public struct PaywallStruct
    {
        public int order;
        public int position;
        public int bet;
        public bool is_opened;
    }

    /// <summary>
    /// Order of the lowest paywall still closed; 999 means none is known. ArrangeMaps only lowers
    /// it and UnlockTreshold advances it.
    /// </summary>
    public static int __paywall_bound = 999;
    /// <summary>
    /// Adds one to vi for each paywall whose order is below vi, and takes one back when
    /// is_low_on_bound is set and vi is past the current bound. Example: orders 10 and 20, bound
    /// 10, vi = 15 gives 16, or 15 with is_low_on_bound.
    /// </summary>
    public static int LiftByPaywalls( int vi, bool is_low_on_bound = false)
    {
        int mod = vi;
        foreach ( PaywallStruct pwss in pwalls)
        {
            if(vi > pwss.order)
            {
                mod++;
            }
        }
        if( is_low_on_bound && vi > __paywall_bound)
        {
            mod--;
        }
        return mod;
    }

    /// <summary>
    /// Callback for CallOnMapsArrange, told whether an arrangement was available.
    /// </summary>
    public delegate void ActionRes(bool is_success);

    public static void initiate()
    {
        // Maps fill slots in call order: 25 rows of six grid sizes, ten more 8-wide maps, then
        // 1-1, 161 in all, within mx_maps.
        AddMap("3-01" , Generations.levelDisp_3[ 0], 1,25   );
        AddMap("4-01" , Generations.levelDisp_4[ 0], 1,25   );
        AddMap("5-01" , Generations.levelDisp_5[ 0], 1,25   );
        AddMap("6-01" , Generations.levelDisp_6[ 0], 1,25   );
        AddMap("7-01" , Generations.levelDisp_7[ 0], 1,25   );
        AddMap("8-01" , Generations.levelDisposition[ 0], 1,25   );

        AddMap("3-02" , Generations.levelDisp_3[ 1], 1,25   );
        AddMap("4-02" , Generations.levelDisp_4[ 1], 1,25   );
        AddMap("5-02" , Generations.levelDisp_5[ 1], 1,25   );
        AddMap("6-02" , Generations.levelDisp_6[ 1], 1,25   );
        AddMap("7-02" , Generations.levelDisp_7[ 1], 1,50   );
        AddMap("8-02" , Generations.levelDisposition[ 1], 1,50   );

        AddMap("3-03" , Generations.levelDisp_3[ 2], 1,50   );
        AddMap("4-03" , Generations.levelDisp_4[ 2], 1,50   );
        AddMap("5-03" , Generations.levelDisp_5[ 2], 1,50   );
        AddMap("6-03" , Generations.levelDisp_6[ 2], 1,50   );
        AddMap("7-03" , Generations.levelDisp_7[ 2], 1,50   );
        AddMap("8-03" , Generations.levelDisposition[ 2], 1,50   );

        AddMap("3-04" , Generations.levelDisp_3[ 3], 1,50   );
        AddMap("4-04" , Generations.levelDisp_4[ 3], 1,50   );
        AddMap("5-04" , Generations.levelDisp_5[ 3], 1,75   );
        AddMap("6-04" , Generations.levelDisp_6[ 3], 1,75   );
        AddMap("7-04" , Generations.levelDisp_7[ 3], 1,75   );
        AddMap("8-04" , Generations.levelDisposition[ 3], 1,75   );

        AddMap("3-05" , Generations.levelDisp_3[ 4], 1,75   );
        AddMap("4-05" , Generations.levelDisp_4[ 4], 1,75   );
        AddMap("5-05" , Generations.levelDisp_5[ 4], 1,75   );
        AddMap("6-05" , Generations.levelDisp_6[ 4], 1,75   );
        AddMap("7-05" , Generations.levelDisp_7[ 4], 1,75   );
        AddMap("8-05" , Generations.levelDisposition[ 4], 1,75   );

        AddMap("3-06" , Generations.levelDisp_3[ 5], 1,100  );
        AddMap("4-06" , Generations.levelDisp_4[ 5], 1,100  );
        AddMap("5-06" , Generations.levelDisp_5[ 5], 1,100  );
        AddMap("6-06" , Generations.levelDisp_6[ 5], 1,100  );
        AddMap("7-06" , Generations.levelDisp_7[ 5], 1,100  );
        AddMap("8-06" , Generations.levelDisposition[ 5], 1,100  );

        AddMap("3-07" , Generations.levelDisp_3[ 6], 1,100  );
        AddMap("4-07" , Generations.levelDisp_4[ 6], 1,100  );
        AddMap("5-07" , Generations.levelDisp_5[ 6], 1,100  );
        AddMap("6-07" , Generations.levelDisp_6[ 6], 1,100  );
        AddMap("7-07" , Generations.levelDisp_7[ 6], 1,125  );
        AddMap("8-07" , Generations.levelDisposition[ 6], 1,125  );

        AddMap("3-08" , Generations.levelDisp_3[ 7], 1,125  );
        AddMap("4-08" , Generations.levelDisp_4[ 7], 1,125  );
        AddMap("5-08" , Generations.levelDisp_5[ 7], 1,125  );
        AddMap("6-08" , Generations.levelDisp_6[ 7], 1,125  );
        AddMap("7-08" , Generations.levelDisp_7[ 7], 1,125  );
        AddMap("8-08" , Generations.levelDisposition[ 7], 1,125  );

        AddMap("3-09" , Generations.levelDisp_3[ 8], 1,125  );
        AddMap("4-09" , Generations.levelDisp_4[ 8], 1,125  );
        AddMap("5-09" , Generations.levelDisp_5[ 8], 1,150  );
        AddMap("6-09" , Generations.levelDisp_6[ 8], 1,150  );
        AddMap("7-09" , Generations.levelDisp_7[ 8], 1,150  );
        AddMap("8-09" , Generations.levelDisposition[ 8], 1,150  );

        AddMap("3-10" , Generations.levelDisp_3[ 9], 1,150  );
        AddMap("4-10" , Generations.levelDisp_4[ 9], 1,150  );
        AddMap("5-10" , Generations.levelDisp_5[ 9], 1,150  );
        AddMap("6-10" , Generations.levelDisp_6[ 9], 1,150  );
        AddMap("7-10" , Generations.levelDisp_7[ 9], 1,150  );
        AddMap("8-10" , Generations.levelDisposition[ 9], 1,150  );

        AddMap("3-11" , Generations.levelDisp_3[10], 1,175  );
        AddMap("4-11" , Generations.levelDisp_4[10], 1,175  );
        AddMap("5-11" , Generations.levelDisp_5[10], 1,175  );
        AddMap("6-11" , Generations.levelDisp_6[10], 1,175  );
        AddMap("7-11" , Generations.levelDisp_7[10], 1,175  );
        AddMap("8-11" , Generations.levelDisposition[10], 1,175  );

        AddMap("3-12" , Generations.levelDisp_3[11], 1,175  );
        AddMap("4-12" , Generations.levelDisp_4[11], 1,175  );
        AddMap("5-12" , Generations.levelDisp_5[11], 1,175  );
        AddMap("6-12" , Generations.levelDisp_6[11], 1,175  );
        AddMap("7-12" , Generations.levelDisp_7[11], 1,200  );
        AddMap("8-12" , Generations.levelDisposition[11], 1,200  );

        AddMap("3-13" , Generations.levelDisp_3[12], 1,200  );
        AddMap("4-13" , Generations.levelDisp_4[12], 1,200  );
        AddMap("5-13" , Generations.levelDisp_5[12], 1,200  );
        AddMap("6-13" , Generations.levelDisp_6[12], 1,200  );
        AddMap("7-13" , Generations.levelDisp_7[12], 1,200  );
        AddMap("8-13" , Generations.levelDisposition[12], 1,200  );

        AddMap("3-14" , Generations.levelDisp_3[13], 1,200  );
        AddMap("4-14" , Generations.levelDisp_4[13], 1,200  );
        AddMap("5-14" , Generations.levelDisp_5[13], 1,225  );
        AddMap("6-14" , Generations.levelDisp_6[13], 1,225  );
        AddMap("7-14" , Generations.levelDisp_7[13], 1,225  );
        AddMap("8-14" , Generations.levelDisposition[13], 1,225  );

        AddMap("3-15" , Generations.levelDisp_3[14], 1,225  );
        AddMap("4-15" , Generations.levelDisp_4[14], 1,225  );
        AddMap("5-15" , Generations.levelDisp_5[14], 1,225  );
        AddMap("6-15" , Generations.levelDisp_6[14], 1,225  );
        AddMap("7-15" , Generations.levelDisp_7[14], 1,225  );
        AddMap("8-15" , Generations.levelDisposition[14], 1,225  );

        AddMap("3-16" , Generations.levelDisp_3[15], 1,250  );
        AddMap("4-16" , Generations.levelDisp_4[15], 1,250  );
        AddMap("5-16" , Generations.levelDisp_5[15], 1,250  );
        AddMap("6-16" , Generations.levelDisp_6[15], 1,250  );
        AddMap("7-16" , Generations.levelDisp_7[15], 1,250  );
        AddMap("8-16" , Generations.levelDisposition[15], 1,250  );

        AddMap("3-17" , Generations.levelDisp_3[16], 1,250  );
        AddMap("4-17" , Generations.levelDisp_4[16], 1,250  );
        AddMap("5-17" , Generations.levelDisp_5[16], 1,250  );
        AddMap("6-17" , Generations.levelDisp_6[16], 1,250  );
        AddMap("7-17" , Generations.levelDisp_7[16], 1,275  );
        AddMap("8-17" , Generations.levelDisposition[16], 1,275  );

        AddMap("3-18" , Generations.levelDisp_3[17], 1,275  );
        AddMap("4-18" , Generations.levelDisp_4[17], 1,275  );
        AddMap("5-18" , Generations.levelDisp_5[17], 1,275  );
        AddMap("6-18" , Generations.levelDisp_6[17], 1,275  );
        AddMap("7-18" , Generations.levelDisp_7[17], 1,275  );
        AddMap("8-18" , Generations.levelDisposition[17], 1,275  );

        AddMap("3-19" , Generations.levelDisp_3[18], 1,275  );
        AddMap("4-19" , Generations.levelDisp_4[18], 1,275  );
        AddMap("5-19" , Generations.levelDisp_5[18], 1,300  );
        AddMap("6-19" , Generations.levelDisp_6[18], 1,300  );
        AddMap("7-19" , Generations.levelDisp_7[18], 1,300  );
        AddMap("8-19" , Generations.levelDisposition[18], 1,300  );

        AddMap("3-20" , Generations.levelDisp_3[19], 1,300  );
        AddMap("4-20" , Generations.levelDisp_4[19], 1,300  );
        AddMap("5-20" , Generations.levelDisp_5[19], 1,300  );
        AddMap("6-20" , Generations.levelDisp_6[19], 1,300  );
        AddMap("7-20" , Generations.levelDisp_7[19], 1,300  );
        AddMap("8-20" , Generations.levelDisposition[19], 1,300  );

        AddMap("3-21" , Generations.levelDisp_3[20], 1,325  );
        AddMap("4-21" , Generations.levelDisp_4[20], 1,325  );
        AddMap("5-21" , Generations.levelDisp_5[20], 1,325  );
        AddMap("6-21" , Generations.levelDisp_6[20], 1,325  );
        AddMap("7-21" , Generations.levelDisp_7[20], 1,325  );
        AddMap("8-21" , Generations.levelDisposition[20], 1,325  );

        AddMap("3-22" , Generations.levelDisp_3[21], 1,325  );
        AddMap("4-22" , Generations.levelDisp_4[21], 1,325  );
        AddMap("5-22" , Generations.levelDisp_5[21], 1,325  );
        AddMap("6-22" , Generations.levelDisp_6[21], 1,325  );
        AddMap("7-22" , Generations.levelDisp_7[21], 1,350  );
        AddMap("8-22" , Generations.levelDisposition[21], 1,350  );

        AddMap("3-23" , Generations.levelDisp_3[22], 1,350  );
        AddMap("4-23" , Generations.levelDisp_4[22], 1,350  );
        AddMap("5-23" , Generations.levelDisp_5[22], 1,350  );
        AddMap("6-23" , Generations.levelDisp_6[22], 1,350  );
        AddMap("7-23" , Generations.levelDisp_7[22], 1,350  );
        AddMap("8-23" , Generations.levelDisposition[22], 1,350  );

        AddMap("3-24" , Generations.levelDisp_3[23], 1,350  );
        AddMap("4-24" , Generations.levelDisp_4[23], 1,350  );
        AddMap("5-24" , Generations.levelDisp_5[23], 1,375  );
        AddMap("6-24" , Generations.levelDisp_6[23], 1,375  );
        AddMap("7-24" , Generations.levelDisp_7[23], 1,375  );
        AddMap("8-24" , Generations.levelDisposition[23], 1,375  );

        AddMap("3-25" , Generations.levelDisp_3[24], 1,375  );
        AddMap("4-25" , Generations.levelDisp_4[24], 1,375  );
        AddMap("5-25" , Generations.levelDisp_5[24], 1,375  );
        AddMap("6-25" , Generations.levelDisp_6[24], 1,375  );
        AddMap("7-25" , Generations.levelDisp_7[24], 1,375  );
        AddMap("8-25" , Generations.levelDisposition[24], 1,375  );

        AddMap("8-26" , Generations.levelDisposition[25], 1,400  );
        AddMap("8-27" , Generations.levelDisposition[26], 1,400  );
        AddMap("8-28" , Generations.levelDisposition[27], 1,400  );
        AddMap("8-29" , Generations.levelDisposition[28], 1,400  );
        AddMap("8-30" , Generations.levelDisposition[29], 1,400  );

        AddMap("8-31" , Generations.levelDisposition[30], 1,400  );
        AddMap("8-32" , Generations.levelDisposition[31], 1,400  );
        AddMap("8-33" , Generations.levelDisposition[32], 1,400  );
        AddMap("8-34" , Generations.levelDisposition[33], 1,400  );
        AddMap("8-35" , Generations.levelDisposition[34], 1,400  );


        AddMap("1-1", Generations.extend_level[0], 1, 100000);

        // Integer Random.Range excludes its upper bound, so currentLevel lands in 0 to
        // cnt_maps_walls - 1 and the colour pair in 0 to 8.
        currentLevel = Random.Range(0, cnt_maps_walls);
        currentColorPair = Random.Range(0, 9);
    }

    /// <summary>
    /// Treats pmatrix as a square grid whose side is the square root of its length, e.g. 64 entries
    /// give 8 and 9 give 3. Cell i becomes (w2 - 1 - i % w2, w2 - 1 - i / w2), the same reversed
    /// reading that LoadDisposition uses.
    /// </summary>
    private static void AddMap(string _name, int[] pmatrix, int _pass_wins, int _bet2play )
    {
        int cnt_poses = pmatrix.Length;
        int w2 = (int)Mathf.Sqrt(cnt_poses);
        float kf = 1f;
        // A 15-wide grid is halved so its far corner, (14, 14) * 0.5 = (7, 7), matches the 0..7
        // range of an 8-wide board.
        if ( w2 == 15 )
        {
            kf = 0.5f;
        }
        System.Collections.Generic.List<Vector2> p1 = new System.Collections.Generic.List<Vector2>();
        System.Collections.Generic.List<Vector2> p2 = new System.Collections.Generic.List<Vector2>();
        int i;
        for (i = 0; i < cnt_poses; i++)
        {
            int b = pmatrix[i];
            if (b == O)
            {
                p1.Add(new Vector2( w2 - 1 - i % w2, w2 - 1 - i / w2) * kf);
            }
            if (b == E)
            {
                p2.Add(new Vector2( w2 - 1 - i % w2, w2 - 1 - i / w2) * kf);
            }
        }
        AddMap(_name, p1.ToArray(), p2.ToArray(), _pass_wins, _bet2play);
    }

    /// <summary>
    /// Writes the next free slot and advances __cnt_maps. bet2play is derived from the slot, so
    /// slot 0 gets 25 and slot 10 gets 75; ArrangeMaps overwrites it for arranged maps.
    /// </summary>
    private static void AddMap(string _name, Vector2[] _p1_poses, Vector2[] _p2_poses, int _pass_wins, int _bet2play)
    {
        maps[__cnt_maps] = new MapStruct();
        maps[__cnt_maps].pass_wins = _pass_wins;
        maps[__cnt_maps].bet2play = 25 + __cnt_maps*5;
        maps[__cnt_maps].p1_poses = _p1_poses;
        maps[__cnt_maps].p2_poses = _p2_poses;
        maps[__cnt_maps].name = _name;
        maps[__cnt_maps].v_idx = __cnt_maps;
        __cnt_maps++;
    }

    /// <summary>
    /// arrangement is a ';'-separated list of name,bet entries; paywalls is a ';'-separated list
    /// whose second and third comma fields give order and bet. Each arrangement entry needs at
    /// least two fields with an integer bet, or the index or int.Parse throws.
    /// </summary>
    public static void ArrangeMaps(string arrangement, string paywalls)
    {
        string[] str_maps = arrangement.Split(new char[] { ';' });
        for (int i = 0; i < maps.Length; i++)
        {
            maps[i].is_arranged = false;
        }
        if (paywalls.Length > 0)
        {
            int ps_level = Settings.PLevel;
            // When the temporary limit is still 0 and PLevel is positive, the limit is seeded from
            // PLevel before paywalls are compared with it.
            if (Settings.pw_limit_temporary == 0 && Settings.pw_limit_temporary < ps_level)
            {
                Debug.Log("pw_limit: " + Settings.pw_limit_temporary + ";    PLevel: " + ps_level);
                Settings.pw_limit_temporary = ps_level;
            }

            string[] str_pwalls = paywalls.Split(new char[] { ';' });
            cnt_paywalls = str_pwalls.Length;
            pwalls = new PaywallStruct[cnt_paywalls];
            for (int i = 0; i < cnt_paywalls; i++)
            {
                string[] mpw = str_pwalls[i].Split(new char[] { ',' });
                if (mpw.Length > 1 && mpw[1].Length > 0)
                {
                    pwalls[i].order = int.Parse(mpw[1]);
                }
                // position also counts earlier paywalls: orders 5 and 12 at indexes 0 and 1 give
                // positions 5 and 13. An entry without an order field keeps 0.
                pwalls[i].position = pwalls[i].order + i;
                if (mpw.Length > 2 && mpw[2].Length > 0)
                {
                    pwalls[i].bet = int.Parse(mpw[2]);
                }
                // A paywall is open when its order is below the limit; the lowest closed order
                // becomes __paywall_bound.
                pwalls[i].is_opened = pwalls[i].order < Settings.pw_limit_temporary;
                if ( !pwalls[i].is_opened && __paywall_bound > pwalls[i].order)
                {
                    __paywall_bound = pwalls[i].order;
                }

            }

        }
        int idx = 0;
        // Matched maps get v_idx 0, 1, 2 in arrangement order; unknown names are skipped and
        // consume no index.
        foreach (string mp in str_maps)
        {
            string[] minfo = mp.Split(new char[] { ',' });
            string mname = minfo[0];
            int mbet     = int.Parse(minfo[1]);
            for (int i = 0; i < maps.Length; i++)
            {
                if ( mname.Equals( maps[i].name))
                {
                    maps[i].v_idx = idx;
                    maps[i].bet2play = mbet;
                    maps[i].is_arranged = true;
                    idx++;
                    break;
                }
            }
        }
        __cnt_arr_maps = idx;
        is_maps_arranged = true;
        // Maps not named, including unused slots, get the following indexes in slot order, so they
        // come after every arranged map in map(int) lookups.
        for (int i = 0; i < maps.Length; i++)
        {
            if ( !maps[i].is_arranged)
            {
                maps[i].v_idx = idx;
                idx++;
            }
        }
    }

    /// <summary>
    /// Calls action synchronously: true when maps were already arranged or the catalogue
    /// arrangement string is longer than one character, false otherwise. is_always_reload forces a
    /// fresh read and rearrangement.
    /// </summary>
    public static void CallOnMapsArrange( Generator.ActionRes action, bool is_always_reload = false )
    {
        if (is_always_reload)
        {
            is_maps_arranged = false;
        }
        if (is_maps_arranged)
        {
            action(true);
        }
        else
        {
            string arr = Catalogs.Cat("maps_arrangement");
            string pws = Catalogs.Cat("map_paywalls");
            if (arr.Length > 1)
            {
                ArrangeMaps(arr, pws);
                action(true);
            }
            else
            {
                action(false);
            }

        }
    }

    /// <summary>
    /// Opens the first paywall whose order equals the current bound and moves the bound to the next
    /// paywall's order in array order, or to 800 after the last one. When a paywall opens, a
    /// paywall event with its level and bet goes to FacebookComponent.LogEvent and the unlock
    /// animation starts for its index; otherwise only the log line runs.
    /// </summary>
    public static void UnlockTreshold()
    {
        int res_idx = -1;
        for ( int i=0; i<cnt_paywalls; i++)
        {
            PaywallStruct ps = pwalls[i];
            if ( ps.order == __paywall_bound )
            {
                pwalls[i].is_opened = true;
                res_idx = i;
                if( i + 1 < pwalls.Length )
                {
                    __paywall_bound = pwalls[i + 1].order;
                } else
                {
                    __paywall_bound = 800;
                }
                break;
            }
        }
        Debug.Log("Unlock Treshold: " + res_idx);
        if (res_idx > -1)
        {
            string fb_event = "paywall";
            System.Collections.Generic.Dictionary<string, string> ps = new System.Collections.Generic.Dictionary<string, string>();
            ps.Add("level", pwalls[res_idx].order + "");
            ps.Add("bet", pwalls[res_idx].bet + "");
            FacebookComponent.LogEvent(fb_event, ps);

            InterfaceMapLine.AnimateUnlock(res_idx);
        }
        
    }

}
