/*
 * Holds one side's match state: per-round points chosen by GmMaster.ins.round, a color that a
 * solid-color scheme can override, a numeric tag NetGame compares to decide turn order, a touch
 * reader and an avatar loader. SerializeToString builds the handshake payload that NetGame sends
 * as HERE_MY_TAG and parses in CheckGameOrder.
 */
using UnityEngine;
using System;
using System.Globalization;


/// <summary>
/// Player stores info about points, name, color and type of player for PvP
/// </summary>
public class PlayerInfo
{

    public delegate Texture2D getFace();

    public PlayerType type;
	public getFace Face;
	/// <summary>
	/// Per-round scores. Points reads and writes index round-1, and AllPoints adds only the first
	/// two slots.
	/// </summary>
	public int[] points = new int[3];
    private string name = "dummy";
    Texture2D face = null;
    Color playerColor = Color.black;
    public SchemsManager.Scheme scheme; 
    public PlayerInfo enemy;
    public bool is_updown = false;
	public bool is_abort = false;
	public playerTouchDelegate playerTouch;
    /// <summary>
    /// Sizes of captured enemy pieces; only the first 8 captures are stored.
    /// </summary>
    public float[] beatedEnemyCheckers;
    int beatenCount = 0;
    
    /// <summary>
    /// Invariant culture with at most three decimals, so 1.5 becomes "1.5" and 2 becomes "2".
    /// </summary>
    public string tm_turns_str { get { return tm_turns.ToString("#0.###", CultureInfo.InvariantCulture); } }
	
	public float tm_turns = 0, dtm_turns = 0, dtm_turn_sub = 0.5f;
	
    /// <summary>
    /// round 2 maps to index 1. Round 0, or no active game, falls back to index 0.
    /// </summary>
    public int Points
    {
        get {
	        int current = 0;
	        if ( GmMaster.ins != null )
		        current = GmMaster.ins.round - 1;
	        if ( current < 0 )
		        current = 0;
            return points [ current ];
        }
        set {
			int current = 0;
	        if ( GmMaster.ins != null )
		        current = GmMaster.ins.round - 1;
	        if ( current < 0 )
		        current = 0;
			points [ current ] = value;
        }
    }


	public int AllPoints { get { return points [ 0 ] + points[ 1 ]; } }
	
    public string Name
    {
        get { return name; }
        set { name = value; }
    }
    public Color pl_color {
        get {
            var res = playerColor;

            // A solid-color scheme replaces the stored color, using its inverted low color when
            // is_inv is set.
            if (scheme != null && scheme.is_solidcolor_checker)
            {
                res = scheme.is_inv ? scheme.low_color_inv : scheme.low_color;
            }
            return res;
        }
	    set
	    {
		    playerColor = value;
	    }
	}

    int tag;
    public int Tag { get { return tag; } set { tag = value; } }

    public PlayerInfo(Color color, string newName = "dummy", PlayerType newType = PlayerType.player, int newTag = -1)
    {
        playerColor = color;
        Points = 0;
        name = newName;
        type = newType;
        beatedEnemyCheckers = new float[8];
        beatenCount = 0;
        // A negative newTag gives a random tag from 0 to 99999.
        if (newTag >= 0)
            tag = newTag;
        else
            tag = UnityEngine.Random.Range(0, 100000);
		// Reports the first active touch: whether any touch exists, its state, and its position
		// converted to world space.
		playerTouch = delegate ( ref bool is_handle, ref TouchState h_state, ref Vector2 h_pos ) {
			is_handle = Control.activeTouchCount > 0;
			h_state = Control.activeTouches[ 0 ].state;
			h_pos = MainCamera.mainCamera.ScreenToWorldPoint ( Control.activeTouches[ 0 ].screenPosition );
		};
    }
    
    public void AddBeatenChess(float size)
    {
        if (beatedEnemyCheckers != null && beatenCount < beatedEnemyCheckers.Length)
            beatedEnemyCheckers[beatenCount] = size;
        // The count keeps rising past the array length, but captures beyond 8 are not stored.
        beatenCount++;
    }

    public void ResetBeatenChess()
    {
        for (int i = 0; i < 8; i++)
            beatedEnemyCheckers[i] = 0;
        beatenCount = 0;
    }

    public string SerializeToString()
    {
        var color = pl_color;
        var color2 = enemy.pl_color;
        // Produces tag#name#(r,g,b)#(r,g,b)#userScheme#scheme, for example
        // "42#name#(1,0.5,0)#(0,0,1)#a#b", with each channel rounded to two decimals. enemy must
        // be set before this is called.
        return tag.ToString() + '#' + name + '#' +
               "(" + color.r.ToString("0.##", CultureInfo.InvariantCulture) + "," + color.g.ToString("0.##", CultureInfo.InvariantCulture) + "," + color.b.ToString("0.##", CultureInfo.InvariantCulture) + ")" + '#' +
               "(" + color2.r.ToString("0.##", CultureInfo.InvariantCulture) + "," + color2.g.ToString("0.##", CultureInfo.InvariantCulture) + "," + color2.b.ToString("0.##", CultureInfo.InvariantCulture) + ")" + '#' +
               SchemsManager.user_scheme_name + '#' + ( scheme != null ? scheme.name : "non" );
    }

    
	public void setFace ( string photoURL = "default" )
	{
		// Starts with the bundled anonymous texture; the face changes only if the async load later
		// returns a texture.
		Face = delegate { return (Texture2D) Resources.Load ( "Textures/anonimus" ); };
		if ( photoURL != null && photoURL.Equals("default") || !LoginSupervisor.is_fb_loggedin && !PlatformSocialManager.is_PS_loggedin )
		{
			Face = delegate { return (Texture2D) Resources.Load ( "Textures/anonimus" ); };
		}
		
		TextureCache.AsyncLoad ( photoURL, delegate(Texture2D _tex, string _r_url, bool _is_from_cache, int p) {
			if ( _tex != null ) {
				Face = delegate {
					return _tex;
					};
			}
		} );
	}
}
