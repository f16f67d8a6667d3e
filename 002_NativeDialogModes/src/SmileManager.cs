/*
 * Runs the emoji-style smile picker and the animations for smiles that are sent and received.
 * Awake builds two sets of ten smile objects from prefabs: Smiles is the local player's clickable
 * row, recoloured through one shared material, and ShowingSmiles are the copies shown for the
 * opponent, recoloured through the material of the Appearing effect. ShowLayout creates and places
 * the row, and UpdateAspect computes the slot positions. A click toggles the row between collapsed
 * and expanded through ConstrictLayout, or sends a smile. Update drives every timed animation each
 * frame: the received smile, the open or close slide, the sent smile's flight and the idle icon
 * pulse.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SmileManager : MonoBehaviour {

	/// <summary>
	/// The numeric values double as indices into Smiles, ShowingSmiles and positions, and the names
	/// double as prefab names and animator state names.
	/// </summary>
	public enum SmileNames{smile = 0, love = 1, offense = 2, crying = 3, wink = 4, laughter = 5, fear = 6, amaze = 7, language = 8, anger = 9}
    /// <summary>
    /// This must equal the number of SmileNames members, because Awake fills both arrays with one
    /// entry per enum value.
    /// </summary>
    public const int SMILES_COUNT = 10;

    /// <summary>
    /// Last instance to run Awake; the static helpers do nothing while it is null.
    /// </summary>
    public static SmileManager ins;

    /// <summary>
    /// While false, Update still plays a received smile but skips the layout, the sent-smile flight
    /// and the icon animation.
    /// </summary>
    public static bool is_visible = false;

    /// <summary>
    /// Shared by the back renderer of every Smiles entry, so a single colour change recolours the
    /// whole row.
    /// </summary>
    Material mat_self;
    /// <summary>
    /// Shared by the Appearing parts and by every ShowingSmiles back, so SetColors tints them
    /// together.
    /// </summary>
    Material mat_opponent;

    public SmileNames SmileName;    
    public Transform[] Smiles = new Transform[SMILES_COUNT];
    public Transform[] ShowingSmiles = new Transform[SMILES_COUNT];
    public GameObject Appearing;

    /// <summary>
    /// End points of the received and sent flights, with z forced to -5 by ShowLayout.
    /// </summary>
    public Vector3 recieved_pos;
    public Vector3 sended_pos;

    Animator appear_animator;
    Animator smile_animator;

    public GameObject Layout = null;
    public static float layout_width = 2f;
    /// <summary>
    /// True while only Smiles[0] shows as a collapsed icon. Update flips it each time a slide
    /// finishes.
    /// </summary>
    public static bool is_layout_constricted = true;    
    public static bool is_layout_vertical = false;

    /// <summary>
    /// True during the 0.4 s slide. While it is set, clicks on smiles are ignored.
    /// </summary>
    public bool constricting = false;
    float constrict_time = .4f;
    public static float tm_constrict = 0f;
    float tm_smile_show_time = 0f;
    float tm_sended_show_time = 0f;

    /// <summary>
    /// Slot coordinates along the layout axis, filled by UpdateAspect. Because Layout's world
    /// position is subtracted wherever they are used as local offsets, they are world-axis values.
    /// </summary>
    float[] positions = new float[SMILES_COUNT];
    /// <summary>
    /// Each of these indexes is -1 when no smile of that kind is animating.
    /// </summary>
    public int show_smile_index = -1;
    public int sended_smile_index = -1;

    float tm_smile_icon_anim = 0f;

    /// <summary>
    /// When state is true, this builds the layout on first use and reactivates it later, then
    /// places it and stores the flight targets. When state is false, it starts a collapse if the
    /// row is open and then deactivates it. The width and orientation are stored even when hiding.
    /// </summary>
    public void ShowLayout(bool state, float cf_width = 2f, Vector3 recieved_start_pos = new Vector3(), Vector3 recieved_end_pos = new Vector3(), Vector3 sended_end_pos = new Vector3() , Vector3 layout_pos = new Vector3(), bool is_vertical = false)
    {
        layout_width = cf_width;
        is_layout_vertical = is_vertical;
        is_visible = state;

        if (state)
        {                        
            if (Layout == null)
            {                                
                // Built only once. The smile buttons are reparented under it, so later calls just
                // toggle its active state.
                Layout = new GameObject("Layout");
				Layout.layer = 8;
                Layout.transform.parent = transform;

                for (int i = 0; i < Smiles.Length; i++)
                {
                    // Each button reports its loop index i as p, which is the smile's enum value.
                    // A click on the collapsed icon opens the row only when no sent smile is still
                    // flying. A click in the open row sends smile p, starts its flight and closes
                    // the row.
                    ButtonCollider.AddToObject(Smiles[i].gameObject, Vector3.one * 1.2f, delegate(int p) {
                        if (!constricting)
                        {                            
                            if (is_layout_constricted)
                            {                                                                
                                if (sended_smile_index < 0)
                                {                                    
                                    ConstrictLayout();
                                }
                            }
                            else
                            {
                                // With a network game, the smile goes to the opponent. Otherwise
                                // it goes straight to the local CyborgEmotions handler.
                                if (NetGame.instance != null)
                                {                                    
                                    SendToOpponent((SmileNames)p);
                                    ShowSendedSmile(p);
                                }
                                else                            
                                {                                    
                                    CyborgEmotions.HappenSmileCome( (SmileNames)p );
                                    ShowSendedSmile(p);
                                }                                
                                
                                ConstrictLayout();
                            }                            
                        }
                    }, i, null);
                    Smiles[i].transform.parent = Layout.transform;                    
                }
            }
            else
            {               
                Layout.SetActive(true);
            }

            Layout.transform.position = layout_pos;
            // The received-smile flight starts from Appearing's position, so the received start
            // point is applied here.
            Appearing.transform.position = recieved_start_pos;
            
            recieved_pos = new Vector3(recieved_end_pos.x, recieved_end_pos.y, -5f);
            sended_pos = new Vector3(sended_end_pos.x, sended_end_pos.y, -5f); 

            // Slot positions depend on Layout's new position, so they are recomputed after it
            // moves.
            UpdateAspect();
        }
        else
        {            
            if (Layout)
            {
                if (is_layout_constricted != true)
                {
                    ConstrictLayout();
                }

                Layout.SetActive(false);
            }
        }
    }

    /// <summary>
    /// This does not collapse the row by itself. It starts a 0.4 s slide, and Update reads
    /// is_layout_constricted to decide the direction, then toggles the flag when the timer runs
    /// out.
    /// </summary>
    public void ConstrictLayout()
    {
        constricting = true;
        tm_constrict = constrict_time;          
    }

    void Awake()
    {      
        ins = this;    
        // The appearance effect is parented here before any smile, so it is the first child added
        // by this code. Update uses GetChild(0) as the start point of a received smile.
        Appearing = Instantiate(Resources.Load<GameObject>("smiles/appearance")) as GameObject;
        Appearing.transform.parent = transform;        
        Appearing.transform.localPosition = Vector3.one * 555f;        
        // Reading renderer.material gives this renderer its own material instance. The following
        // assignments make the other body and appearance parts share that instance.
        mat_opponent = Appearing.transform.FindChild("body_1").FindChild("body_0").renderer.material;
        Appearing.transform.FindChild("body_1").FindChild("body_0r").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_7").FindChild("appearance_77").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_7").FindChild("appearance_77r").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_6").FindChild("appearance_66").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_6").FindChild("appearance_66r").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_5").FindChild("appearance_55").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_5").FindChild("appearance_55r").renderer.material = mat_opponent;      
        Appearing.transform.FindChild("appearance_4").FindChild("body_0").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_4").FindChild("body_0r").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_3").FindChild("appearance_33").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_3").FindChild("appearance_33r").renderer.material = mat_opponent;      
        Appearing.transform.FindChild("appearance_2").FindChild("appearance_22").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_2").FindChild("appearance_22r").renderer.material = mat_opponent;
        Appearing.transform.FindChild("appearance_1").FindChild("appearance_11").renderer.material = mat_opponent;       
        Appearing.transform.FindChild("appearance_1").FindChild("appearance_11r").renderer.material = mat_opponent;

        int i = 0;                
        // Enum.GetValues returns the members in value order, so i matches each smile's numeric
        // value from 0 to 9.
        foreach (SmileNames name in Enum.GetValues(typeof(SmileNames)))
        {            
            Smiles[i] = Instantiate(Resources.Load<GameObject>("smiles/"+name.ToString()).transform) as Transform;
            Smiles[i].parent = transform;
            Smiles[i].gameObject.SetActive(false);

            Renderer body_1 = Smiles[i].FindChild("body_1").FindChild("back").renderer;
            // The first smile's back material becomes mat_self, tinted green. The other nine reuse
            // it, so they stay in step with its colour.
            if (i == 0)
            {
                mat_self = body_1.material;                
                mat_self.color = Color.green;
            }
            else
            {
                body_1.material = mat_self;
            }
            
            ShowingSmiles[i] = Instantiate(Resources.Load<GameObject>("smiles/" + name.ToString()).transform) as Transform;
            ShowingSmiles[i].parent = transform;
            ShowingSmiles[i].gameObject.SetActive(false);
            
            Renderer body_1_ = ShowingSmiles[i].FindChild("body_1").FindChild("back").renderer;
            body_1_.material = mat_opponent;
            i++;
        }        
        // The icon shown while collapsed is always Smiles[0], so this animator drives the idle
        // pulse and the rest/smile switch.
        smile_animator = Smiles[0].GetComponent<Animator>();
    }

    /// <summary>
    /// Lays out ten slots across the camera extent times layout_width. Each slot is width/12.2 wide
    /// with a gap a fifth of that. Example: width 12.2 gives size 1, gap 0.2 and indent 1.2, so
    /// slot 0 sits at -6.1-0.5+1.2 = -5.4 and slot 9 at 5.4, which centres the 11.8-wide row.
    /// </summary>
    public void UpdateAspect()
    {        
        if (Layout != null)
        {                        
            _width = (is_layout_vertical ? InterfaceCamera.cam_y : InterfaceCamera.cam_x) * layout_width;            
            smile_size = _width / 12.2f;            
            space_size = _width*0.2f/12.2f;            
            smile_scale = _width / 12.2f;
            indent = smile_size + space_size;

            for (int i = 0; i < Smiles.Length; i++)
            {
                float _pos = -_width/2f-smile_size/2f + indent * (i + 1);
                positions[i] = -_width/2f-smile_size/2f + indent * (i + 1);

                if (i != 0)
                {
                    Smiles[i].localPosition = is_layout_vertical ? new Vector3(0,_pos - Layout.transform.position.y,0) : new Vector3(_pos - Layout.transform.position.x, 0, 0);
                }
                else
                {
                    // While collapsed, smile 0 is kept active at the layout centre as the icon.
                    // Its slot position is used only when the row is open.
                    if (is_layout_constricted == false)
                    {
                        Smiles[i].localPosition = is_layout_vertical ? new Vector3(0, _pos - Layout.transform.position.y, 0) : new Vector3(_pos - Layout.transform.position.x, 0, 0);
                    }
                    else
                    {                        
                        Smiles[i].gameObject.SetActive(true);                        
                        Smiles[i].localPosition = Vector3.zero;                        
                    }
                }

                Smiles[i].localScale = Vector3.one * smile_scale;
                ShowingSmiles[i].localScale = Vector3.one * smile_scale;
            }

            Appearing.transform.localScale = Vector3.one * smile_scale ;
        }
    }

    /// <summary>
    /// Replaces any received smile still on screen. Resetting the timer to 0 makes Update start the
    /// new one on its next frame.
    /// </summary>
    public void ShowSmile(int smileIndex)
    {
        Debug.Log("ShowSmile: " + smileIndex);
        
        if (show_smile_index > -1)
        {           
            ShowingSmiles[show_smile_index].gameObject.SetActive(false);
        }

        tm_smile_show_time = 0f;
        show_smile_index = smileIndex;        
    }

    /// <summary>
    /// Starts a 2.5 s flight from the smile's slot and plays its animator state with the same name
    /// from the beginning.
    /// </summary>
    public void ShowSendedSmile(int p)
    {
        sended_smile_index = p;
        tm_sended_show_time = 2.5f;
        Smiles[sended_smile_index].GetComponent<Animator>().Play(((SmileNames)sended_smile_index).ToString(), 0, 0f);
    }

    /// <summary>
    /// The match is exact and case-sensitive against the enum names. A name that matches nothing is
    /// ignored.
    /// </summary>
    public static void ShowByName(string name)
    {
        if (ins == null) return;

        SmileNames smile = SmileNames.smile;
        bool found = false;
        foreach (SmileNames s in Enum.GetValues(typeof(SmileNames)))
        {            
            if (name.Equals(s.ToString()))
            {
                smile = s;
                found = true;
                break;
            }
        }
        if (found)
        {            
            ins.ShowSmile((int)smile);
        }        
    }

    public static void SendToOpponent(SmileNames name)
    {
        if (ins == null) return;

        // The payload is the prefix followed by the enum name. The internet path appends "#0" and
        // ignores the reply, while the other path sends the bare message.
        string message = "make_smile#" + name.ToString();
        int targetPlayerId = NetGame.enemyId;

        Debug.Log("Show [" + targetPlayerId + "]: " + message);

        if (World.useInternet)
        {            
            ServerOperations.SendMessageToAnotherPlayer(message + "#0", string.Empty, targetPlayerId, delegate (string jsonData) { });
        }
        else
        {           
            ChordComponent.SendMessageToOpponent(message, false);
        }
    }

    public static void SetColors(Color cA, Color cB)
    {        
        if (ins == null) return;

        ins.mat_self.color = cA;
        ins.mat_opponent.color = cB;
    }

    /// <summary>
    /// Plays the sound effect that shares the smile's name. Indexes outside 0 to 9 play nothing.
    /// </summary>
    public static void PlaySound(int SmileIndex)
    {
        switch (SmileIndex)
        {
            case 0:
                SoundEffects.smile.Play();
                break;
            case 1:
                SoundEffects.love.Play();
                break;
            case 2:
                SoundEffects.offense.Play();
                break;
            case 3:
                SoundEffects.crying.Play();
                break;
            case 4:
                SoundEffects.wink.Play();
                break;
            case 5:
                SoundEffects.laughter.Play();
                break;
            case 6:
                SoundEffects.fear.Play();
                break;
            case 7:
                SoundEffects.amaze.Play();
                break;
            case 8:
                SoundEffects.language.Play();
                break;
            case 9:
                SoundEffects.anger.Play();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// These flags make each flight's sound play once, when the smile first reaches its target.
    /// They are cleared when the flight ends.
    /// </summary>
    bool isSendedSmileSoundPlayed;
    bool isShowedSmileSoundPlayed;


    float _width;
    float smile_size;
    float space_size;
    float smile_scale;
    float indent;

    void Update()
    {
        // A received smile waits at timer 0 until there is no appear animator or it is in the
        // "end" state. It then appears at child 0 and runs for 2.5 s.
        if (show_smile_index > -1)
        {            
            if (tm_smile_show_time <= 0f)
            {
                if (appear_animator == null || appear_animator.GetCurrentAnimatorStateInfo(0).IsName("end"))
                {

                    if (appear_animator != null)
                    {
                        appear_animator.Play("idle");
                    }
                    ShowingSmiles[show_smile_index].position = transform.GetChild(0).position;
                    ShowingSmiles[show_smile_index].gameObject.SetActive(true);
                    tm_smile_show_time = 2.5f;
                }
            }



            if (tm_smile_show_time > 0f)
            {
                tm_smile_show_time -= Time.deltaTime;
                
                // The lerp factor is (2.5 - t) * 2, so the smile reaches recieved_pos after 0.5 s.
                // Lerp clamps its factor, so the smile then sits exactly on the target, and the
                // equality test that triggers the sound can succeed.
                ShowingSmiles[show_smile_index].position = Vector3.Lerp(Appearing.transform.position, recieved_pos, (2.5f - tm_smile_show_time) * 2f);

                if (ShowingSmiles[show_smile_index].position == recieved_pos && !isShowedSmileSoundPlayed)
                {
                    PlaySound(show_smile_index);
                    isShowedSmileSoundPlayed = true;
                }

                // Scale grows linearly over the full 2.5 s, from 1 to about 1.83 times
                // smile_scale.
                ShowingSmiles[show_smile_index].localScale = Vector3.one * smile_scale * (1f + (2.5f-tm_smile_show_time)/3f);
                if (tm_smile_show_time <= 0f)
                {
                    isShowedSmileSoundPlayed = false;
                    
                    Appearing.SetActive(false);
                    ShowingSmiles[show_smile_index].gameObject.SetActive(false);
                    
                    show_smile_index = -1;                    
                }
            }
        }

        if (!is_visible)
        {
            return;
        }

        if (constricting)
        {            
            // The slide factor (0.4 - t) / 0.4 runs from 0 to 1. A collapsed row fans out from the
            // centre to its slots, and an open row folds back to the centre, except for the smile
            // that is being sent.
            if (constricting && tm_constrict > 0f)
            {
                tm_constrict -= Time.deltaTime;    
                for (int i = 0; i < Smiles.Length; i ++)
                {
                    if (is_layout_constricted)
                    {
                        if (Smiles[i].gameObject.activeSelf == false)
                        {
                            Smiles[i].gameObject.SetActive(true);
                        }
                        Smiles[i].localPosition = Vector3.Lerp(Vector3.zero, is_layout_vertical ? new Vector3(0, positions[i] - Layout.transform.position.y, -5f) : new Vector3(positions[i] - Layout.transform.position.x, 0, -5f), (constrict_time-tm_constrict)/constrict_time);
                    }
                    else
                    {                    
                        if (i != sended_smile_index)
                        {
                            Smiles[i].localPosition = Vector3.Lerp(is_layout_vertical ? new Vector3(0, positions[i] - Layout.transform.position.y, -5f) : new Vector3(positions[i] - Layout.transform.position.x, 0, -5f), Vector3.zero, (constrict_time - tm_constrict) / constrict_time);                            
                        }
                    }
                }
            }
            else
            {
                constricting = false;
                
                // The direction flips only after the slide finishes, so the slide above reads the
                // old state.
                is_layout_constricted =! is_layout_constricted;
                Smiles[0].gameObject.SetActive(true);                
                smile_animator.Play(is_layout_constricted ? "rest" : "smile");
                if (is_layout_constricted)
                {
                    // After closing, every smile except the icon is hidden. A sent smile still in
                    // flight stays visible so that its own flight can finish.
                    for (int i = 1; i < Smiles.Length; i++)
                    {
                        if (i != sended_smile_index)
                        {
                            Smiles[i].gameObject.SetActive(false);
                        }
                    }
                }
            }
        }

        if (sended_smile_index > -1 && tm_sended_show_time > 0f)
        {
            tm_sended_show_time -= Time.deltaTime;

            // The flight starts from the smile's slot, and the axis for that slot is chosen by
            // Interface.is_wide rather than by is_layout_vertical. It reaches sended_pos after 0.5
            // s and keeps growing until 2.5 s.
            Smiles[sended_smile_index].position = Vector3.Lerp(new Vector3(Interface.is_wide ? Layout.transform.position.x : positions[sended_smile_index], Interface.is_wide ? positions[sended_smile_index] : Layout.transform.position.y, -5f), sended_pos, (2.5f - tm_sended_show_time) * 2f);
            if (Smiles[sended_smile_index].position == sended_pos && !isSendedSmileSoundPlayed)
            {
                PlaySound(sended_smile_index);
                isSendedSmileSoundPlayed = true;
            }

            Smiles[sended_smile_index].localScale = Vector3.one * smile_scale * (1f + (2.5f - tm_sended_show_time) / 3f);
            if (tm_sended_show_time <= 0f)
            {
                isSendedSmileSoundPlayed = false;
                Smiles[sended_smile_index].localScale = Vector3.one * smile_scale;
                // Smile 0 doubles as the collapsed icon, so it is put back at the centre instead
                // of being hidden.
                if (sended_smile_index != 0)
                {
                    Smiles[sended_smile_index].gameObject.SetActive(false);
                }
                else
                {
                    Smiles[0].localPosition = Vector3.zero;
                }
                sended_smile_index = -1;
            }            
        }        
        
        if (is_layout_constricted)
        {
            // The idle icon cycle runs "smile" for about 1.67 s, then resets the timer to -5 so
            // that "rest" plays for 5 s, and repeats.
            tm_smile_icon_anim += Time.deltaTime;
            if (tm_smile_icon_anim > 0f)
            {
                smile_animator.Play("smile");
            }
            else
            {
                smile_animator.Play("rest");
            }            

            if (tm_smile_icon_anim > 1.67f)
            {
                smile_animator.Play("rest");
                tm_smile_icon_anim = -5f;
            }
        }
        else
        {
            if (!constricting)
            {
                // While the row is open and still, any mouse or first-touch release schedules a
                // collapse 0.1 s later.
                if (Input.GetMouseButtonUp(0) || (Input.touches.Length > 0 && Input.touches[0].phase == TouchPhase.Ended))
                {
                    Invoke("ConstrictLayout", .1f);
                }
            }
        }
    }
} 
