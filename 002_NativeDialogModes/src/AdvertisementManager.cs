/*
 * Decides when to show interstitial or rewarded video ads and applies the rewards that come back.
 * showAdvertisement is called with per-network step values, and a persisted call counter picks
 * which network fires. get_reward stores a returned reward id in the single instance. Update then
 * applies it once a connection and a LifeCounter exist and a one-second delay has run out. The
 * static entry points do nothing until Awake has set instance.
 */
using UnityEngine;
using WinPlugin;

public class AdvertisementManager : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the static calls check it before doing anything.
    /// </summary>
    public static AdvertisementManager instance;

    public const string REWARD_DOUBLE_CHECKERS	= "Key1417165830659";
    public const string REWARD_LIFE     		= "Key1417165167238";

	public static bool isAdvertisementEnabled = false;
	public static bool isKiipEnabled = false;
	public static bool isUadsEnabled = false;
	
	/// <summary>
	/// Counts showAdvertisement calls across sessions; it is loaded in Awake and saved under the
	/// same preferences key after each counted call.
	/// </summary>
	public static int adv_counter = 0;
    public static int prize;
    /// <summary>
    /// Seconds left before a pending reward is applied. get_reward sets it to 1, and Update counts
    /// it down only on frames where both the connection and LifeCounter are available.
    /// </summary>
    private float tm_reward_get = 0f;
    /// <summary>
    /// Single slot for a pending reward; a second get_reward before Update applies the first one
    /// overwrites it.
    /// </summary>
    private string comed_reward_id = null;

    void Awake()
	{
		instance = this;

		adv_counter = PlayerPrefs.GetInt("adv_counter",0);
    }

    void Start () 
    {
		KiipComponent.NotReadyAction = () =>
		{
			ServerOperations.SendStatisticsEvent(7, 6);
		};
    }

    void Update()
    {
        if(comed_reward_id!=null)
        {
            if(ConnectionManager.IsConnected)
            {
                if(LifeCounter.instance != null)
                {
                    tm_reward_get -= Time.deltaTime;
                    if(tm_reward_get<=0)
                    {
                        // An id matching neither constant falls through and is simply cleared
                        // below, granting nothing.
                        switch(comed_reward_id)
                        {
                            case REWARD_DOUBLE_CHECKERS:
                                Settings.Lives += prize;
                                LifeCounter.instance.accrualCheckers.Animate("+ " + prize, Localization.GetString("_REWARD_FOR"));
                                ServerOperations.SendStatisticsEvent(7, 2);
                                break;
                            case REWARD_LIFE:
                                Settings.Matches += 1;
                                LifeCounter.instance.accrualMatches.Animate("+ 1", Localization.GetString("_REWARD_FOR"));
                                ServerOperations.SendStatisticsEvent(7, 3);
                                break;
                        }
                        comed_reward_id = null;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A step below 1, including the default -1, turns that network's counter check off.
    /// </summary>
    public static void showAdvertisement(int Kiip_step=-1,int Uads_step=-1,string reward_key="")
    {
        if (instance != null)
        {
            // Uads_step 0 offers the rewarded video at once and returns before the counter is
            // incremented, so these calls do not advance the rotation.
            if (Uads_step == 0 && isUadsEnabled)
            {
                if(Interface.currentInterface!=null && Interface.currentInterface is InterfaceWin)
                {
                    if (UnityAdsComponent.isVideoReady())
                    {
                        (Interface.currentInterface as InterfaceWin).CreateAdvertisementDialogPanel(reward_key);
                        ServerOperations.SendStatisticsEvent(7, 1);
                    }
                    else
                    {
                        ServerOperations.SendStatisticsEvent(7, 5);
                    }
                }
                
                return;
            }

            bool showAdvertisement = false;
            // Kiip wins when both steps match: with Kiip_step 3 and Uads_step 2, counter 6 picks
            // Kiip, 4 picks Unity Ads and 5 picks neither. The Kiip path only hooks the win
            // screen's next button to save a moment and log it.
            if(isKiipEnabled && Kiip_step>0 && adv_counter % Kiip_step == 0)
            {
				 if(Interface.currentInterface!=null && Interface.currentInterface is InterfaceWin)
                {
					(Interface.currentInterface as InterfaceWin).onNextClicked = ()=>
					{
						KiipComponent.saveMoment("123456");
						ServerOperations.SendStatisticsEvent(7, 0);
					};
				}
				showAdvertisement = true;
            }
            
			if(isUadsEnabled && Uads_step>0 && adv_counter % Uads_step == 0 && !showAdvertisement)
            {
                if(Interface.currentInterface!=null && Interface.currentInterface is InterfaceWin)
                {
                    if (UnityAdsComponent.isVideoReady())
                    {
                        (Interface.currentInterface as InterfaceWin).CreateAdvertisementDialogPanel(reward_key);
                        ServerOperations.SendStatisticsEvent(7, 1);
                    }
                    else
                    {
                        ServerOperations.SendStatisticsEvent(7, 5);
                    }
                }
                
            }
            // Incremented after every call that reaches here, whether or not an ad was shown.
            adv_counter++;
            PlayerPrefs.SetInt("adv_counter",adv_counter);
        }
    }
    
    public static void get_reward(string reward_id, bool skip)
    {
        if(instance != null)
        {
            // With skip set no reward is queued; the player gets a failure alert and a statistics
            // event is sent instead.
            if(!skip)
            {
                Debug.Log("REWARD RECIEVED:" + reward_id);
                instance.comed_reward_id = reward_id;
                instance.tm_reward_get = 1f;
            }
            else
            {
                BaseFunctions.ShowAlert("Dots Out", Localization.GetString("_REWARD_FAILED"),"OK", null);
                ServerOperations.SendStatisticsEvent(7, 4);
            }
        }
    }
}
