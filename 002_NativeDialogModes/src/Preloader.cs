/*
 * Runs the loading screen, made of a progress bar and a row of pulsing dots. Update steps through
 * loading stages held in the cnd_* counters and loads the game scene once they are done. The first
 * fifth of the bar follows the asset download and the rest follows the streaming of the start
 * level.
 */
using System.Collections;
using UnityEngine;

public class Preloader : MonoBehaviour
{
    public Transform lbar_back;
    public Transform lbar_progress;
    public Transform lbar_progr_end;
    public Transform[] lbar_wpoints;
    private float tm_wpoints;
    public static float[] pointTransparent = new float[]{ 0.2f, 0.2f, 0.5f, 0.7f, 1.0f };

    private int transparentOffset = 0;

    public Camera cam;

    private float tm0;
    private int cnd_assets_loading;
    private int cnd_server_login;
    private int cnd_catalogs_loading;
    private int cnd_FB_login;
    private int cnd_scene_loading;

    private float tm_reconnect_server;
    private float tm_reconnect_FB;

    private WWW www_assets;


    private string game_bundle = "https://cdn.example/dots-out/dotsout_release";
    private string asset_bundle = "https://cdn.example/dots-out/dotsout_assets";
    private string start_level = "gamescene";



    private void 	Awake()
	{ GameObject go = GameObject.Find("MaxNickPluginSystem");
	  if (go != null) Destroy(go);
	}

    private System.Collections.IEnumerator Start()
    {
        Application.LoadLevel(start_level);

        yield return true;
    }

    private void Update()
    {
        float base_p = 0.2f;
        if (cnd_assets_loading == 1)
        { if (www_assets != null) SetProgressK(www_assets.progress * base_p);
        }
        else if (cnd_assets_loading > 1 && cnd_server_login == 0)
        { cnd_server_login = 1;
          Utils.Create<BaseComponentClass>(null, "MaxNickPluginSystem");
          ConnectionManager.StandartLogin(null);
        }
        // State 4 waits tm_reconnect_server seconds, then retries the standard login and returns
        // to state 1.
        if (cnd_server_login == 4)
        { tm_reconnect_server -= Time.deltaTime;
          if (tm_reconnect_server <= 0)
          { cnd_server_login = 1;
            ConnectionManager.StandartLogin(null);
          }
        }

        if (cnd_FB_login == 2 && cnd_catalogs_loading > 1 
            && cnd_scene_loading == 0
            && Application.CanStreamedLevelBeLoaded(start_level))
        { if (!Application.isEditor || tm0 >= 1)
          { Debug.Log("Load game scene");
            cnd_scene_loading = 1;
            Application.LoadLevel(start_level);
          }
        }


        int l_points = lbar_wpoints.Length;
        tm_wpoints += Time.deltaTime;
        if (tm_wpoints > 0.13f)
        { tm_wpoints = 0;
          transparentOffset++;
          for (int i = 0; i < l_points; ++i)
          { float k = pointTransparent[l_points - 1 - Mathf.Abs(i - transparentOffset) % l_points]; 
            lbar_wpoints[i].renderer.material.color = new Color(1, 1, 1, k);
          }
        }

        if (Application.isEditor) tm0 += Time.deltaTime * 0.5f;
        else tm0 = Application.GetStreamProgressForLevel(start_level);
        // For example, tm0 = 0.5 fills 0.2 + 0.5 * 0.8 = 0.6 of the bar.
        SetProgressK(base_p + tm0 * (1 - base_p));
    }


    private void SetProgressK(float pr_k)
    { if (pr_k > 1) pr_k = 1;
      Vector3 v = lbar_back.position;
      Vector2 v1 = (Vector2)lbar_back.localScale;
      Vector2 v1b = (Vector2)lbar_back.renderer.bounds.size;
      Vector3 v2 = lbar_progress.position; 
      Vector3 vs2 = lbar_progress.localScale;
      Vector3 v3 = lbar_progr_end.position; 
      Vector2 vs3b = (Vector2)lbar_progr_end.renderer.bounds.size;
      lbar_progress.localScale = new Vector3(v1.x * pr_k, vs2.y, vs2.z);
      // Keeps the fill's left edge on the back's left edge; at k = 0.5 the fill's center sits a
      // quarter width left of the back's center. The end cap's right side lands at the fill's end.
      lbar_progress.position = new Vector3(v.x + v1b.x * (0.5f*pr_k-0.5f), v2.y, v2.z);
      lbar_progr_end.position = new Vector3(v.x + v1b.x * (pr_k-0.5f) - vs3b.x * 0.5f, v3.y, v3.z);
    }

    private void OnGUI()
    {
    }
}
