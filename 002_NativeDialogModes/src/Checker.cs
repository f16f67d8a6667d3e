/*
 * One physical checker: a sprite with a selection ring, a Rigidbody and a SphereCollider, all
 * sized from size in Start. Each frame, Update stops slow bodies, removes a checker whose centre
 * passes the board border and credits its size to the owner's enemy, fades the hit ring, pulses
 * the sprite while its owner may move, and spins the scheme makeup after collisions. It waits
 * shrunk while CheckManager.is_wait_clean is set and plays its create clip once that flag clears.
 */
using UnityEngine;
using System.Globalization;

public class Checker : MonoBehaviour
{
    public const float border_size = 4.0f;
    public const float default_size = 0.7f;

    public int size = 1;
    public PlayerInfo player;
    public int index;
    Sprite checkerSprite;
    public SphereCollider checkerCollider;
    public bool isMoved;
    public Sprite selectionSprite;
    Color spriteColor = Color.grey;
    Transform checkerTransform;
    public bool finishAnimation;
    public float collideAnimation = 1.0f;
    float freq = 1.0f;

    public bool is_wait_cleaning;
	public SchemsManager.Scheme scheme;

	Transform t_makeup;
    public int sch_texture_idx = -1;
	Animator anr_makeup;
	Sprite sp_sel_makeup;
	
	float rotor_p;
	float rotor_v;
	public float trace_dvel;
	
	
	/// <summary>
	/// False only for an AI player when Cyborg.is_instant_turn is set, which stops the turn pulse.
	/// </summary>
	public bool is_animate_alacrity { get { return !(player != null && player.type == PlayerType.AI  && Cyborg.is_instant_turn); } }
	
	
	/// <summary>
	/// Solid-colour schemes keep the sprite hidden, so for them the setter leaves it alone.
	/// </summary>
	public bool visible
	{
		get
		{
			return _visible;
		}
		set
		{
			_visible = value;
			if (scheme == null || !scheme.is_solidcolor_checker)
			{
				if (checkerSprite != null)
				{
					checkerSprite.visible = value;
				}
			}
		}
	}
	bool _visible = true;

    public Color color
    {
        get{ return spriteColor; }
        set
        {
            spriteColor = value;
            if (checkerSprite != null)
            {
                checkerSprite.SetColor(spriteColor);
            }
        }
    }

    void Start()
    {
		
        checkerTransform = transform;
		
		// Diameter grows with size: size 1 gives (0.25+0.25)*0.7 = 0.35, and size 3 gives 0.7. The
		// collider radius below is half this value.
		Vector2 checker_size = Vector2.one * (size * 0.25f + 0.25f) * default_size;
        checkerSprite = Sprite.Create(transform, new Vector3(0.0f, 0.0f, -0.2f), checker_size, new Material(Resources.Load("Materials/checker") as Material), "sprite");
        selectionSprite = Sprite.Create(checkerSprite.transform, new Vector3(0.0f, 0.0f, 0.1f), checker_size, new Material(Resources.Load("Materials/checker") as Material), "sprite");
        selectionSprite.transform.localScale = Vector3.zero;

        gameObject.AddComponent<Rigidbody>();
        // Mass also grows with size: size 1 gives 2.75 and size 3 gives 6.75. Z position and
        // rotation are frozen, so checkers move only in the board plane.
        rigidbody.mass = (size * 0.25f) * 8.0f + 0.75f;
        rigidbody.constraints = RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
        rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        rigidbody.drag = 2.0f;

        checkerCollider = gameObject.AddComponent<SphereCollider>();
        checkerCollider.material = Resources.Load("Physics/checker") as PhysicMaterial;
        checkerCollider.radius = (size * 0.25f + 0.25f) * default_size * 0.5f;

        if (player != null)
        {
            spriteColor = player.pl_color;
        }
        checkerSprite.SetColor(spriteColor);
        
        // Read only here; Update watches for the flag to clear.
        is_wait_cleaning = CheckManager.is_wait_clean;
        gameObject.AddComponent<Animation>();
        animation.AddClip(Resources.Load("Animations/createAnimation") as AnimationClip, "createAnimation");
        animation.AddClip(Resources.Load("Animations/destroyAnimation") as AnimationClip, "destroyAnimation");

		// A random phase, start delay and frequency keep checkers from pulsing in step. markerLerp
		// starts between -1.5 and -0.5, so the pulse appears 0.5 to 1.5 s after the turn begins,
		// and freq lies between 0.75 and 1.25.
		markedAnimation = Random.Range(0.0f, 1.0f);
		markerLerp = -1.5f + Random.Range(0.0f, 1.0f);
		freq = 0.75f + Random.Range(0.0f, 1.0f) * 0.5f;
		
		if (player != null)
		{
			scheme = player.scheme;
		}
		
        if (scheme != null)
        {
            
            if (sch_texture_idx < 0)
            {
                // A random index is picked only when none was set, and the same index is used for
                // both the checker and its selection makeup.
                sch_texture_idx = (int)(Random.value * 1000);
            }
			t_makeup = SchemsManager.MakeupPrefChecker(checkerSprite.transform, scheme, sch_texture_idx, checkerSprite.scale);
			if (t_makeup != null)
			{
				anr_makeup = t_makeup.gameObject.GetComponent<Animator>();
			}
			sp_sel_makeup = SchemsManager.MakeupChecker(selectionSprite.transform, scheme, sch_texture_idx, checkerSprite.scale, false);
        }

        if (player != null && player.is_updown)
        {
            checkerSprite.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 180.0f);
        }
		
		if (scheme != null && scheme.is_solidcolor_checker)
		{
            checkerSprite.renderer.enabled = false;
			selectionSprite.renderer.enabled = false;
		}
		
        // A near-zero scale hides the sprite. The first Update without a pulse sets it back to 1,
        // since isMarkedYourTurn starts false.
        checkerSprite.transform.localScale = Vector3.one * 0.00001f;
        
        if (is_wait_cleaning)
        {
            transform.localScale = Vector3.one * 0.001f;
        }
        else if (player != null)
        {
            // A negative clip time delays the appearance by 1 to 1.6 s.
            animation["createAnimation"].time = -1.0f - Random.Range(0.0f, 0.6f);
            animation.Play("createAnimation");
        }
    }
    
    void Update()
    {
        float cls = (size * 0.25f + 0.25f) * default_size * 0.5f;
        // Speeds below 0.3 are snapped to zero. A stopped checker counts as out once its centre
        // passes the border; a moving one only once it passes the border plus its radius.
        if (rigidbody.velocity.sqrMagnitude < 0.09f)
        {
            rigidbody.velocity = Vector3.zero;
            isMoved = false;
            cls = 0.0f;
        }
        else
        {
            isMoved = true;
        }
        if (!finishAnimation)
        {
            if (
                checkerTransform.localPosition.x > (border_size + cls) ||
                checkerTransform.localPosition.x < (-border_size - cls) ||
                checkerTransform.localPosition.y > (border_size + cls) ||
                checkerTransform.localPosition.y < (-border_size - cls))
            {
                // finishAnimation, which StartDestroyAnimation sets, keeps this from firing again
                // on later frames.
                SchemsManager.CheckerOut(this);
                StartDestroyAnimation();
                // Sizes 0 and 1, and any value other than 2 or 3, use the small sound.
                switch (size)
                {
                    case 0:
                    case 1:
                    default:
                        SoundEffects.smallOut.Play(1.0f);
                        break;
                    case 2:
                        SoundEffects.mediumOut.Play(1.0f);
                        break;
                    case 3:
                        SoundEffects.bigOut.Play(1.0f);
                        break;
                }
                if (player != null)
                {
                    // Points equal size, so a size-0 checker leaving the board scores nothing.
                    player.enemy.Points += size;
                    player.enemy.AddBeatenChess(size);
                    Interface.UpdateInterface();
                    NumberEffect.Create(checkerTransform.localPosition, color, "+" + size.ToString(CultureInfo.InvariantCulture));
                }
            }
        }
        if (collideAnimation < 1 )
        {
            // Runs for 0.25 s after a hit: the ring grows from 1 to 2.4 times its size while its
            // alpha falls from 0.5 to 0.
            collideAnimation += Time.deltaTime * 4.0f;
            if (collideAnimation > 1) collideAnimation = 1;
            if (player != null)
            {
                selectionSprite.transform.localScale = Vector3.one * (1.0f + collideAnimation * 1.4f);
                if (sp_sel_makeup != null)
                {
                    sp_sel_makeup.transform.localScale = Vector3.one * (1.0f + collideAnimation * 1.4f);
                    sp_sel_makeup.SetColor(new Color(1,1,1,0.5f - collideAnimation * 0.5f) );
                    selectionSprite.renderer.enabled = false;
                }
                else
                {
                    Color tcol = player.pl_color;
                    tcol.a = 0.5f - collideAnimation * 0.5f;
                    selectionSprite.SetColor(tcol);
                }
            }

        }
		
	        // markerLerp rises by 1 per second up to 1 while this checker's owner is ready to move
	        // with nothing selected, and falls back to 0 otherwise.
	        if (is_animate_alacrity && GmMaster.State == GameState.readyToMove
	            && GmMaster.CurrentPlayer == player && !TouchController.IsCheckerSelected && !animation.isPlaying)
	        {
	            if (isMarkedYourTurn) { isMarkedYourTurn = false; }
	            if (markerLerp < 1.0f)
	            {
	                markerLerp += Time.deltaTime * 1.0f;
	                if (markerLerp > 1.0f) { markerLerp = 1.0f; }
	            }
	        }
	        else if (markerLerp > 0.0f)
	        {
	            markerLerp -= Time.deltaTime * 1.0f;
	            if (markerLerp < 0.0f) { markerLerp = 0.0f; }
	        }
	
	        if (markerLerp > 0.0f)
	        {
	            markedAnimation += Time.deltaTime*freq;
	            if (markedAnimation > 1.0f) { markedAnimation = 0.0f; }
	            // Scale swings by up to 10% times markerLerp, completing one cycle every 1/freq
	            // seconds.
	            float shiftScale = Mathf.Sin(markedAnimation * Mathf.PI * 2.0f) * 0.1f * markerLerp;
	            if (markerLerp > 0.0f)
	            {
	                checkerSprite.transform.localScale = new Vector3(1.0f + shiftScale, 1.0f + shiftScale, 1.0f + shiftScale);
	            }
	        } else 
	        if (!isMarkedYourTurn)
	        {
	                // Once the pulse has faded, the scale is reset to 1 a single time; the flag
	                // then stops this from repeating until the next pulse clears it.
	                isMarkedYourTurn = true;
	                checkerSprite.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	        }

        if (rotor_v != 0.0f && t_makeup != null)
        {
            rotor_p += rotor_v * Time.deltaTime;
            // The step passed to Logic.seeks0 grows as the spin slows: at |rotor_v| = 5 the rate
            // is 40 + 10/1.1 ≈ 49 per second, and near 0 it is about 140.
            rotor_v = Logic.seeks0(rotor_v, Time.deltaTime * (40.0f + 10.0f / ((Mathf.Abs(rotor_v)/5.0f) + 0.1f)));
            t_makeup.localEulerAngles = new Vector3(0.0f, 0.0f, rotor_p);
            sp_sel_makeup.transform.localEulerAngles = new Vector3(0.0f, 0.0f, rotor_p);
        }
		
        // When the old checkers finish clearing, a waiting checker returns to full size and plays
        // its create clip.
        if (is_wait_cleaning && !CheckManager.is_wait_clean)
        {
            is_wait_cleaning = false;
            transform.localScale = Vector3.one;

            if (player != null)
            {
                animation["createAnimation"].time = -1.0f - Random.Range(0.0f, 0.6f);
                animation.Play("createAnimation");
            }
        }
		
		if (anr_makeup != null && scheme.blink_animation != null)
		{
			tm_blink -= Time.deltaTime;
			if (tm_blink <= 0)
			{
				anr_makeup.Play(scheme.blink_animation);
				// The next blink comes 2.4 to 8 s later.
				tm_blink = 2.4f + Random.value * 5.60f;
			}
		}
    }
	float tm_blink;

    public void StartDestroyAnimation()
    {
        // The collider goes first so a dying checker no longer hits others; finishAnimation
        // removes it from balance counts and border checks.
        Destroy(checkerCollider);
        checkerCollider = null;
        if (animation != null)
        {
            animation.Play("destroyAnimation");
        }
        else
        {
            DestroyChecker();
        }
        finishAnimation = true;
    }

    void OnCollisionEnter(Collision collision)
    {
        OnCollision();
        
		// Spin is applied only when makeup exists and GmMaster.ins.is_tracer_play is not set.
		if (t_makeup != null && GmMaster.ins != null && !GmMaster.ins.is_tracer_play)
		{
	    
        
        Vector2 d = (Vector2)(transform.position - collision.transform.position);
        Vector2 dv = (Vector2)(rigidbody.velocity - collision.rigidbody.velocity);
        // The relative velocity goes through Logic.vrot with minus the angle of the line between
        // the centres, and its y part sets the spin.
        dv = Logic.vrot(dv, -Mathf.Atan2(d.y,d.x));
		
		trace_dvel = dv.y;
		
		makeCollisionRotate(trace_dvel);
		
		}
        
    }
    
    public void makeCollisionRotate(float tdvel)
    {
        // Keeps 70% of the old spin and adds 18 times the impulse: rotor_v 10 and tdvel 1 give 7 +
        // 18 = 25.
        rotor_v = rotor_v * default_size + tdvel*18.0f;
    }
	
	float markerLerp = -1;
	float markedAnimation;
	bool isMarkedYourTurn;

    void OnCollision()
    {
        switch (size)
        {
            case 0:
            case 1:
            default:
                SoundEffects.small.Play(1.0f);
                break;
            case 2:
                SoundEffects.medium.Play(1.0f);
                break;
            case 3:
                SoundEffects.big.Play(1.0f);
                break;
        }
        // Restarts the 0.25 s ring fade in Update.
        collideAnimation = 0.0f;
		
        if (anr_makeup != null && scheme.roll_animation != null)
        {
		    anr_makeup.Play(scheme.roll_animation);
		}
    }
	
	public void makeSpring(Vector3 tpos, float tscale)
    {
		selectionSprite.SetColor(color);
		selectionSprite.transform.localScale = Vector3.one * tscale;
		if (sp_sel_makeup != null)
		{
		    sp_sel_makeup.SetColor(Color.white);
		    sp_sel_makeup.transform.localScale = Vector3.one;
			
			// The makeup is moved far off screen while the spring is held; releaseSpring puts it
			// back at local z -0.1.
			t_makeup.position = new Vector3(-555,-555,-555);
	    }
		
	}
	
	public void releaseSpring()
	{
		visible = true;
		if (sp_sel_makeup != null)
		{
			t_makeup.localPosition = new Vector3(0,0,-0.1f);
		}
    }

    public void Push(Vector2 vector)
    {
        // Velocity points opposite the given vector, scaled by 15: (0.2, 0) gives (-3, 0, 0).
        rigidbody.velocity = (Vector3)vector * -15.0f;
    }

    void DestroyChecker()
    {
        Destroy(gameObject);
    }

}
