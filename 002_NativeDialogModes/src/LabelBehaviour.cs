/*
 * Slides a pair of interface labels out and back so they can briefly show a two-line message and
 * then return to a button caption. SetLabel attaches the component, creates both labels and a
 * press area under the main label. While tm_lbmessage counts down, Update feeds it to
 * dynamicGraph_GoHiMap, which returns a 0..1 curve and a phase number. Text is swapped on phase
 * changes, and the curve becomes a horizontal offset through Generator.GetOutLine.
 */
using UnityEngine;

public class LabelBehaviour : MonoBehaviour {
	private const float infc_shift = 1;
	private const float ifc_lbord = 0.25f*0.8f;

	public static LabelBehaviour instance;

	public float tm0_lbmessage = 5;
	/// <summary>
	/// Seconds left of the running message; Update animates only while this is positive, so setting
	/// it starts a message.
	/// </summary>
	public float tm_lbmessage = 0;
	public float text_size_message = 0.1f;
	public float text_size_button = 0.13f;

	public string label_text = Localization.GetString("_CLOSED");
	
	public string str_lbmessage1 = "";
	public string str_lbmessage2 = "";
	/// <summary>
	/// Last phase seen for each label; text changes only when the phase differs from this, so the
	/// values must persist between frames.
	/// </summary>
	public int ti_lbmessage1 = 0;
	public int ti_lbmessage2 = 0;
	
	private float lbls_smul=2;
	public float sh_lbmess1=0;
	public float sh_lbmess2=0;
	
	public bool need_control_text_size = false;

	public ButtonCollider.Action			onPress;
	public ButtonCollider.ChangeState		onHover;

	public Interface						infc;
	public Label							mainLabel;
	public Label							minorLabel;
	public float							dposx;

	public static void SetLabel(string Text1, string Text2, ButtonCollider.Action _onPress, ButtonCollider.ChangeState _onHover, Interface _infc) {
		// On an active host object, AddComponent runs the new component's Awake, which assigns
		// instance; every line below writes through that static.
		_infc.gameObject.AddComponent<LabelBehaviour>();
		
		instance.str_lbmessage1 = Text1;
		instance.str_lbmessage2 = Text2;
		instance.onPress = _onPress;
		instance.onHover = _onHover;
		instance.infc = _infc;
			
		instance.mainLabel = instance.infc.CreateLabel (5, new Vector3(-1, 0,0),"Main", 0.13f, TextAnchor.MiddleLeft, "mainLabel");
		instance.minorLabel = instance.infc.CreateLabel (5, new Vector3(-1,  0.75f,0),"", 0.13f, TextAnchor.MiddleLeft, "minorLabel");

		GameObject close_game_button = Utils.CreateGameObject (instance.mainLabel.transform, Vector3.zero,"bt_main");
		ButtonCollider.AddToObject (close_game_button, new Vector3 (6, 1, 1), instance.onPress, instance.onHover);
	}


	public void hideLabel(float tm_) {
		Vector3 vcl=new Vector3(dposx+Generator.GetOutLine((1+tm_)*lbls_smul,0.25f,0.5f,0.3f),4,-2);
		mainLabel.transform.localPosition = vcl + new Vector3(instance.sh_lbmess1,0,0);
		minorLabel.transform.localPosition = vcl + new Vector3(instance.sh_lbmess2,0.75f,0);
	}
	

	// Use this for initialization
	void Awake () {
		instance = this;
	}

	void Start () {
		mainLabel.transform.localPosition = new Vector3 (-555, 4, -2);
	}

	public void setMainPos(float tm_) {
		mainLabel.transform.localPosition = new Vector3(dposx+Generator.GetOutLine((tm_-0.5f)*lbls_smul,0.25f,0.5f,ifc_lbord),4,-2);
	}
	
	// Update is called once per frame
	void Update () {
		if (tm_lbmessage > 0) {
			tm_lbmessage -= Time.deltaTime;
			
			// Phases 2 and 5 are entered where the curve is at 0, between a falling and a rising
			// ramp, so text is swapped at the curve's lowest point.
			float yyy1=dynamicGraph_GoHiMap(tm_lbmessage, tm0_lbmessage-ifc_lbord, ref ti_lbmessage1, () => {
				if (ti_lbmessage1==2) {
					mainLabel.SetText(str_lbmessage1);					
					mainLabel.SetSize(text_size_message);
				}
				
				if (ti_lbmessage1==5) {
					mainLabel.SetText(label_text);		
					mainLabel.SetSize(text_size_button);
				}
			});
			
			sh_lbmess1 = Generator.GetOutLine((1-yyy1)*lbls_smul,0.25f,0.5f,ifc_lbord);
			mainLabel.transform.localPosition = new Vector3(dposx+sh_lbmess1,4,-2);
			
			
			// Same curve for the minor label, fed a time 0.2 s (ifc_lbord) smaller, so it trails
			// the main label by that much.
			float yyy2=dynamicGraph_GoHiMap(tm_lbmessage-ifc_lbord, tm0_lbmessage-ifc_lbord, ref ti_lbmessage2, () => {
				if (ti_lbmessage2==2) {
					minorLabel.SetText(str_lbmessage2);
					minorLabel.SetSize(text_size_message);
				}
				
				if (ti_lbmessage2==5) {
					minorLabel.SetText("");
					minorLabel.SetSize(text_size_button);
				}
			});
			
			sh_lbmess2 = Generator.GetOutLine((1-yyy2)*lbls_smul,0.25f,0.5f,ifc_lbord);
			minorLabel.transform.localPosition = new Vector3(dposx+sh_lbmess2,4.75f,-2);
		}
		
		if (need_control_text_size) {
			// Widths are divided by whk before comparing against cam_x. Past 110% the message size
			// drops to 0.08; otherwise sizes reset only when no message runs or the screen is
			// wide, so a shrunk message keeps its size.
			float max_size = Mathf.Max (instance.mainLabel.labelMesh.renderer.bounds.size.x, instance.minorLabel.labelMesh.renderer.bounds.size.x)/Interface.whk;
			if (max_size > InterfaceCamera.cam_x * 1.1f) {
				text_size_message = 0.08f;
			}
			else
			if (tm_lbmessage <= 0 || Interface.is_wide) {
				text_size_message = 0.10f;
				text_size_button = 0.13f;
			}

			mainLabel.SetSize (instance.text_size_message);
			minorLabel.SetSize (instance.text_size_message);
		}
	}
		
	/// <summary>
	/// Above T0 the curve is 1 (phase 0), then falls to 0 over 0.5 s (1), rises to 1 over 0.5 s
	/// (2), holds 1 until 1 s remain (3), falls (4), rises (5), and is 1 at or below 0 (phase 0).
	/// With T0=4.8, ctm 4.55 gives (4.55-4.3)/0.5=0.5 in phase 1.
	/// </summary>
	private float dynamicGraph_GoHiMap(float ctm, float T0, 
										ref int tr_i, System.Action tri_Act=null) {
		float yyy = 0;
		int cur_i=0;
		
		if (ctm>T0) {
			yyy=1.0f;
		}
		else
		if (ctm>T0-0.5f) {
			yyy=(ctm-(T0-0.5f))/(0.5f);
			cur_i=1;
		}
		else
		if (ctm>T0-1.0f) {
			yyy=1.0f-(ctm-(T0-1.0f))/(0.5f);
			cur_i=2;
		}
		else
		if (ctm>1.0f) {
			yyy=1.0f;
			cur_i=3;
		}
		else
		if (ctm>0.5f) {
			yyy=(ctm-0.5f)/(0.5f);
			cur_i=4;
		}
		else
		if (ctm>0) {
			yyy=1.0f-ctm/(0.5f);
			cur_i=5;
		}
		else {
			yyy=1.0f;
			ctm=0.0f;
			cur_i=0;
		}

		if (tr_i!=cur_i) {
			tr_i=cur_i;
			if (tri_Act!=null) tri_Act();
		}

		return yyy;
	}
}
