/*
 * Shows an incoming match request beside the life counter: the sender's name, a blinking marker
 * and the sender's avatar in a downward friendline stack. Show builds the view once and hides or
 * reveals it, Make fills it and adds a tap area leading to the friends screen, AcceptRequest
 * scrolls that screen to the sender, and Update blinks, repositions and removes the view once the
 * request is gone or finished.
 */
using UnityEngine;
using System.Collections.Generic;

public class HotRequestView : MonoBehaviour
{
	public static HotRequestView ins = null;
	public float tm_anim = 0f;

	public static bool is_visible; 
	
	public static Sprite sp_point; 
	public static Sprite sp_blink;

	public static Label lb_name;

	
	public ButtonCollider bt_accept;
	private GameObject dismissButton;
	public ButtonCollider bt_dismiss;
	
	public static bool is_active;
	public static MatchRequest request;


	public static FriendlineLayout frl_layout;

	/// <summary>
	/// Per-interface placement relative to the life counter; UpdatePosition parks the view off
	/// screen for any interface not listed.
	/// </summary>
	private Dictionary<System.Type, System.Action> ViewPosition = new Dictionary<System.Type, System.Action>
	{
		{ typeof(InterfaceMainMenu), () => {
			ins.transform.localPosition = new Vector3(LifeCounter.instance.transform.position.x + 0.2f, LifeCounter.instance.transform.position.y-1.2f, -5);
		} },
		{ typeof(InterfaceMapLine), () => {
			ins.transform.localPosition = new Vector3(LifeCounter.instance.transform.position.x + 0.2f, (Interface.is_wide ? 0.5f : 0.6f)*InterfaceCamera.cam_y, -5);
		} },
		{ typeof(InterfaceProfile), () => {
			ins.transform.localPosition = new Vector3(LifeCounter.instance.transform.position.x + 0.2f, LifeCounter.instance.transform.position.y-1.2f, -5);
		} },
		{ typeof(InterfaceSettings), () => {
			ins.transform.localPosition = new Vector3(LifeCounter.instance.transform.position.x + 0.2f, LifeCounter.instance.transform.position.y-1.2f, -5);
		} },
		{ typeof(InterfaceDecorLine), () => {
			ins.transform.localPosition = new Vector3(LifeCounter.instance.transform.position.x + 0.2f, 0.5f*InterfaceCamera.cam_y, -5);
		} },
		{ typeof(InterfaceBuyLife), () => {
			ins.transform.localPosition = new Vector3(LifeCounter.instance.transform.position.x + 0.2f, 0.6f*InterfaceCamera.cam_y, -5);
		} },
	};
	

	
	public static void Show(bool is_show)
	{
		if (is_show)
		{			
			if (ins == null){
				ins = Utils.Create<HotRequestView>(null, "HotRequestView");
				ins.gameObject.layer = 8;
				ins.transform.position = new Vector3(-555, -555, -555);

				lb_name = Label.Create(ins.transform, new Vector3(0.2f, 0, -0.2f), "", 0.1f ,"name");
				lb_name.SetAnchor(TextAnchor.MiddleLeft);
				lb_name.SetColor(new Color(0.8f, 0.9f, 1f, 0.99f));

				Label lb_challenge = Label.Create(ins.transform, new Vector3(lb_name.transform.localPosition.x, lb_name.transform.localPosition.y-0.4f, lb_name.transform.localPosition.z), Localization.GetString("_FN_GETED"), 0.06f ,"challenge");
				lb_challenge.SetAnchor(TextAnchor.MiddleLeft);
				lb_challenge.SetColor(new Color(0.8f, 0.9f, 1f, 0.99f));
			}

			is_visible = true;
			// The view stays parked here until Make sets is_active, because UpdatePosition only
			// places an active view.
			ins.UpdatePosition();

			if (frl_layout==null) { 
				// The stack and the blink sprite share this point just left of and below the name
				// label.
				Vector2 lt_bottom = new Vector2(lb_name.transform.localPosition.x-0.4f, lb_name.transform.localPosition.y-0.1f);
				frl_layout = FriendlineLayout.Create(ins.transform, Vector3.zero);
				frl_layout.direction = new Vector2(0,-1);
				frl_layout.transform.localPosition = new Vector3(lt_bottom.x, lt_bottom.y, 0);
				
				sp_blink = Sprite.Create(ins.transform, new Vector3(lt_bottom.x, lt_bottom.y, -0.1f), new Vector2(0.35f, 0.35f), new Material((Material)Resources.Load("Materials/checker") as Material), "sp_blink"); 
			}
		}
		else
		{
			is_visible = false;
			if (ins != null){
				ins.transform.position = new Vector3(-555, -555, -555);
				// Detaches the shown avatars; UpdateElements(-1) refills only with registered
				// markers whose level is -1.
				frl_layout.UpdateElements(-1);
			}
		}
	}



	public static void Make(MatchRequest _caller){
		// Does nothing while the view is hidden, so Show(true) must come first.
		if (is_visible){
			is_active = true;
			request = _caller;

			lb_name.SetText(request.f_name);


			ins.dismissButton = Utils.CreateGameObject(ins.transform, new Vector3(0, 0, 0), "dismissButton");
			ins.bt_dismiss = ButtonCollider.AddToObject(ins.dismissButton, new Vector3(4, 2, 1), delegate(){
				UnityEngine.Debug.Log("Accept HotREquest");
				// Offline, a tap only blinks the server warning if shown; during a game it does
				// nothing; otherwise it opens the friends screen with AcceptRequest as callback.
				if (!ConnectionManager.IsConnected){
					if (ServerNotResponds.is_shown){
						Interface.currentInterface.MakeBlink(ServerNotResponds.ins.gameObject);
					}
				}
				else if (Interface.currentInterface != null && Interface.currentInterface is InterfaceGame){
				}
				else
				{
					InterfaceFriends.CreateWithFB(AcceptRequest, false);
				}
			}, delegate(bool hover){});
			
			FriendEntry[] fes = FriendEntry.findByUid(_caller.f_uid);
			// Among entries with the caller's uid, uses the one whose name matches the request.
			FriendEntry me = System.Array.Find( fes, (FriendEntry entry) => entry.name.Equals(_caller.f_name) );
			if (me!=null) {
				FriendlineLayout.FriendlineElement fle = null; foreach (FriendlineLayout.FriendlineElement el in frl_layout.elements) if (el.sid.Equals(me.fb_id)) {fle=el; break;}
				// A twin keeps the registered map marker in its own layout; a marker already in
				// this stack is reused.
				if (fle==null) { fle = FriendlineLayout.FriendlineElement.Receive(_sid:me.fb_id, _texture_addr:me.texture_addr, is_twin:true); fle.Attach(frl_layout); }
				frl_layout.PopFriend(fle.sid);
			}
		}
	}

	public static void AcceptRequest(){
		if (request!=null) {
			FriendEntry[] friendsWithUID = FriendEntry.findByUid(request.f_uid);
			if (friendsWithUID.Length>0) {

				string socField = "fbId"; 
				string soc_id   = friendsWithUID[0].fb_id;
				int z_ind = -1;
				for (int i=0; i < FriendEntry.list.Count; i++) { FriendEntry fe = FriendEntry.list[i];
					// z_ind stays -1 when no Facebook entry with the sender's id is listed.
					if ( fe.social==socField && fe.fb_id == soc_id ) { z_ind = i; break; }
				}
				UnityEngine.Debug.Log("z_ind: "+z_ind+";  f_cnt: "+FriendEntry.list.Count+"");
				// The as-cast is null unless InterfaceFriends is current, so this must run while
				// that screen is shown. The request is only cleared when a friend with its uid
				// exists.
				InterfaceFriends iface = Interface.currentInterface as InterfaceFriends;
				iface.cval = z_ind; iface.dest_val = z_ind;		
				is_active = false;
				request = null;
			}
		}
	}

	public static void Remove(){
		is_active = false;
		// Resetting tm_anim restarts the blink at its smallest, most opaque frame next time.
		ins.tm_anim = 0;
		ins.transform.position = new Vector3(-555, -555, -555);
		if (ins.bt_accept != null){
			Destroy(ins.bt_accept.gameObject);
			ins.bt_accept = null;
		}
		if (ins.bt_dismiss != null){
			Destroy(ins.bt_dismiss.gameObject);
			ins.bt_dismiss = null;
		}
	}
	

	
	static float getCam_x()
	{
		return InterfaceCamera.cam_x;
	}

	public void UpdatePosition()
	{

		if (is_active && Interface.currentInterface != null && LifeCounter.instance != null){
			if (ViewPosition.ContainsKey(Interface.currentInterface.GetType())){
				ViewPosition[Interface.currentInterface.GetType()]();
			}
			else{
				ins.transform.position = new Vector3(-555, -555, -555);
			}
		}
		else{
			ins.transform.position = new Vector3(-555, -555, -555);
		}
	}
	
	void Update()
	{
		// When BackButtonPressed(true) returns true the request is dropped, so an active view
		// removes itself later this frame.
		if (World.BackButtonPressed(true)){
			request = null;
		}



		if (is_active)
		{
			bool to_dismiss = request == null || request.is_finished;

			this.tm_anim += Time.deltaTime;
			// blnk is the fractional part of tm_anim/0.57: at tm_anim 0.855 it is 0.5, giving
			// scale 4.74 and colour (0.45,1,0.45,0.5); each cycle grows the sprite from 0.79 to
			// 8.69 while it pales and fades.
			float t_blink = 0.57f; float blnk = tm_anim/t_blink - Mathf.Floor(tm_anim/t_blink);
			sp_blink.transform.localScale = Vector3.one * (blnk+0.1f)*7.9f;
			sp_blink.SetColor( new Color(0.1f+blnk*0.7f, 1f, 0.1f+blnk*0.7f, 1f-blnk) );

			UpdatePosition();
			if (to_dismiss) Remove();
		}
		
	}

}
