/*
 * A menu screen for browsing the style schemes by index, showing a preview of each one, and either
 * applying an owned scheme or starting an in-app purchase for a locked one. Start places the
 * labels on MenuAnimator pivots and wires the prev, next, select and back handlers to
 * ButtonColliders. It then scales the screen for the orientation and sets sch_index from the
 * current scheme. Each change of index or selection goes through UpdateLabels, which refreshes the
 * name, the select caption and the preview. Clear plays the exit animation and then destroys the
 * object.
 */
using UnityEngine;

public class InterfaceDecor : Interface {

    Label			lbl_sname, lbl_select, lbl_prev, lbl_next, lbl_back;
    Transform		preview_point;

    MenuAnimator	animator;
    bool			toLeft = false;
    public bool		fromLeft = false;

    /// <summary>
    /// Index into StyleScheme.schemes of the scheme on show; prev and next wrap it, so it stays
    /// within 0..Count-1 while the list is non-empty.
    /// </summary>
    int				sch_index = 0;
	
	void menu_prev(){
	    sch_index --;
	    // With 4 schemes, prev from 0 gives -1, which wraps to 3.
	    if (sch_index == -1)
	        sch_index = StyleScheme.schemes.Count - 1;
        
        UpdateLabels();
	}
	void menu_next (){
	    sch_index ++; 
	    // Next from the last index, Count-1, wraps back to 0.
	    if (sch_index == StyleScheme.schemes.Count)
	        sch_index = 0;

        UpdateLabels();
    }
	
	void menu_select (){
	    // Only an available scheme becomes current; a locked one goes to the purchase flow, and
	    // its labels are not refreshed here.
	    if (StyleScheme.schemes[sch_index].is_available){
            StyleScheme.Select(sch_index);
            UpdateLabels();
        }else{
            TryToBuyDecor(StyleScheme.schemes[sch_index].name);
        }
	}

    void ReturnToMainMenu()
	{
		// Restores the decor from the current scheme before leaving, because browsing changes only
		// the preview.
		StyleScheme.MakeupBack(StyleScheme.current);
		Interface.Create<InterfaceMainMenu>(true);
		SoundEffects.menuButton.Play(1);
	}

	void TryToBuyDecor(string _sname) {
		// Product key, e.g. scheme "wood" gives "pur_scheme_wood"; World.PurchaseID gets it, and
		// every analytics event for this attempt is tagged with it.
		string _p_name = "pur_scheme_" + _sname;
		FlurryComponent.LogEventWithParams("purchase", new System.Collections.Generic.Dictionary<string, string> (){
			{"state", "started"},
			{"item", _p_name}
		});
		SoundEffects.menuButton.Play(1);

		// Three outcomes: with no network, a localized alert; with purchases not yet initialized,
		// only the init runs and no purchase starts on this tap; otherwise the purchase starts.
		if (BaseFunctions.IsNetworkAvailable()) {
			if (!PurchaseManager.isSystemInicialized) {
				World.InitPurchases();
				Debug.Log("init purchase");
			} else {
				// The callback only logs success, cancel or error; it does not change sch_index or
				// the labels.
				PurchaseManager.StartPurchaseProduct(World.PurchaseID(_p_name), (PluginConstants.PurchaseTransactionResult purchaseResult) => {
					if (purchaseResult == PluginConstants.PurchaseTransactionResult.TransactionSuccess) {
						FlurryComponent.LogEventWithParams("purchase", new System.Collections.Generic.Dictionary<string, string>(){
							{"state", "success"},
							{"item", _p_name}
						});
					}
					if (purchaseResult == PluginConstants.PurchaseTransactionResult.TransactionCanceled) {
						FlurryComponent.LogEventWithParams("purchase", new System.Collections.Generic.Dictionary<string, string>(){
							{"state", "cancel"},
							{"item", _p_name}
						});
					}
					if (purchaseResult == PluginConstants.PurchaseTransactionResult.TransactionFailed) {
						FlurryComponent.LogEventWithParams("purchase", new System.Collections.Generic.Dictionary<string, string>(){
							{"state", "error"},
							{"item", _p_name}
						});
					}
				}, true);
				Debug.Log("purchase started");
			}
		} else {
			// The alert's callback is empty, so dismissing it has no further effect.
			BaseFunctions.ShowAlert(string.Empty, Localization.GetString("_NETWORK_ERROR"), Localization.GetString("_OK"), delegate(BaseFunctions.DialogResult result) {});
		}
	}

    /// <summary>
    /// Parents the label to an animator pivot, so animator must exist first; Start creates it
    /// before any label.
    /// </summary>
    Label CreateLabel (int pivotNum, Vector3 position, string text, float size, TextAnchor anchor = TextAnchor.MiddleCenter){
        Label label = Label.Create(animator.pivots[pivotNum].transform, position, text, size);
        label.SetAnchor(anchor);
        label.SetColor(Settings.buttonColor);
        return label;
    }
	/// <summary>
	/// Hover callback from ButtonCollider: true gives the touched colour, false restores the normal
	/// one.
	/// </summary>
	void SetButtonColor (Label label, bool hover = false){
        if (!hover)
            label.SetSharedColor(Settings.buttonColor);
        else
            label.SetSharedColor(Settings.touchedButtonColor);
    }
    	
	void Start () {
        animator = Utils.Create<MenuAnimator>(transform, "menu_animator");
        // fromLeft only takes effect if set before Start runs.
        animator.startFromLeft = fromLeft; 

        MainCamera.Adapt ();


        lbl_sname   = CreateLabel( 1, new Vector3( 0, 2, 0 ), "name", .2f );
        lbl_select  = CreateLabel( 2, new Vector3( 0, 2.5f, 0 ), "select", .16f );
        lbl_prev    = CreateLabel( 5, new Vector3( -3, -1f , 0 ), "previous", .12f );
        lbl_next    = CreateLabel( 5, new Vector3( 3 , -1f , 0 ), "next", .12f    );
        lbl_back    = CreateLabel( 8, new Vector3( 0, 2+2, 0 ), Localization.GetString("_BACK_GAME"), .16f );

        preview_point = new GameObject("preview").transform;
        preview_point.parent = animator.pivots[4].transform;
        preview_point.localPosition = new Vector3(0, 2 , 1.2f);

        GameObject prev_box = Utils.CreateGameObject(lbl_prev.transform, Vector3.zero, "lbl_prev");
        // The hit box is (3,1,1)*1.6 = 4.8 x 1.6; select is 6.4 wide and back 9.6.
        ButtonCollider.AddToObject(prev_box, new Vector3(3, 1, 1)*1.6f , menu_prev, (result) => SetButtonColor (lbl_prev, result));

        GameObject next_box = Utils.CreateGameObject(lbl_next.transform, Vector3.zero, "lbl_next");
        ButtonCollider.AddToObject(next_box, new Vector3(3, 1, 1)*1.6f , menu_next, (result) => SetButtonColor (lbl_next, result));

        GameObject selc_box = Utils.CreateGameObject(lbl_select.transform, Vector3.zero, "lbl_select");
        ButtonCollider.AddToObject(selc_box, new Vector3(4, 1, 1)*1.6f , menu_select, (result) => SetButtonColor (lbl_select, result));

        GameObject back_box = Utils.CreateGameObject(lbl_back.transform, Vector3.zero, "lbl_back");
        ButtonCollider.AddToObject(back_box, new Vector3(6, 1, 1)*1.6f , ReturnToMainMenu, (result) => SetButtonColor (lbl_back, result));

        // In portrait the whole screen shrinks by r = worldSpace.x/worldSpace.y, and the back
        // label's y is divided by r, so after scaling it sits at -worldSpace.y + 1 + 10*r.
        if (Screen.width > Screen.height) {
			transform.localScale = Vector3.one;
            lbl_back.transform.localPosition = new Vector3(0, -InterfaceCamera.worldSpace.y + 1  + 10, 0);
        } else {
			transform.localScale = Vector3.one * InterfaceCamera.worldSpace.x / InterfaceCamera.worldSpace.y;
            lbl_back.transform.localPosition = new Vector3(0, (-InterfaceCamera.worldSpace.y + 1  + 10*InterfaceCamera.worldSpace.x/InterfaceCamera.worldSpace.y)*InterfaceCamera.worldSpace.y/InterfaceCamera.worldSpace.x, 0);
        }

        // Uses "none" as the lookup name when no scheme is current.
        sch_index = StyleScheme.siByName(StyleScheme.current  == null ? "none" : StyleScheme.current.name);

        StyleScheme.initiate();

        UpdateLabels();
	}


    public void UpdateLabels(){
        lbl_sname.SetText("\"" + StyleScheme.schemes[sch_index].local_sname + "\"");
	    // Caption order: "Buy" wins over "[Selected]", which shows only when the shown scheme
	    // matches the current one.
	    if (!StyleScheme.schemes[sch_index].is_available)
            lbl_select.SetText("Buy");
        else if (StyleScheme.isSame(StyleScheme.current, StyleScheme.schemes[sch_index]))
            lbl_select.SetText("[Selected]");
        else
            lbl_select.SetText("Select");

        // Draws the shown scheme at preview_point with opaque white.
        StyleScheme.MakeupPreview(preview_point, sch_index, new Color(1, 1, 1, 1));
    }
    

    public override void Clear () {
        // If Start never ran, animator is null and the object is destroyed at once without an
        // animation.
        if (animator != null){
            animator.PlayToEnd(new Receiver(()=>{
                Destroy (this.gameObject);
            }), toLeft);
        }else{
            Destroy (this.gameObject);
        }
    }
	
	/// <summary>
	/// Escape returns straight to the main menu, restoring the decor as ReturnToMainMenu
	/// does.
	/// </summary>
	void Update () {
        if (Input.GetKeyUp(KeyCode.Escape)){ 
            // Clear's exit animation reads toLeft.
            toLeft = false;
            StyleScheme.MakeupBack(StyleScheme.current);
            Interface.Create<InterfaceMainMenu>(true);
        }
	}
}
