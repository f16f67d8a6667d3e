/*
 * Keeps the checkers of the current game in a static array and tracks their removal.
 * LoadDisposition lazily creates one CheckManager object under GmMaster and asks Generator for the
 * checkers. DestroyCheckersAnimated hands the old array to clean_checkers and raises
 * is_wait_clean, which new checkers read in Start so they stay hidden. Update clears the flag once
 * no old checker is still animating.
 */
using UnityEngine;

public class CheckManager : MonoBehaviour
{
	public static CheckManager ins = null;
    public static Checker[] checkers;
    public static Checker[] clean_checkers;
    public static bool is_wait_clean;

    public static void LoadDisposition(PlayerInfo p1, PlayerInfo p2, int dn = 0)
    {
		if (ins == null)
		{
			// Created only once, so that its Update runs and can end the cleanup wait.
			ins = Utils.Create<CheckManager>(GmMaster.ins.transform,"CheckManager");
		}
		checkers = Generator.LoadDisposition(GmMaster.ins.transform,p1,p2,dn);
    }

    /// <summary>
    /// Counts live checkers per player, in the same order as players; checkers that are already
    /// being destroyed are skipped.
    /// </summary>
    public static int[] GetBalance(PlayerInfo[] players)
    {
        int[] balance = new int[players.Length];
        for (int i = 0; i < balance.Length; i++) { balance[i] = 0; }
        if (checkers != null)
        {
            for (int i = 0; i < checkers.Length; i++)
            {
                if (checkers[i] != null && !checkers[i].finishAnimation)
                {
                    for (int j = 0; j < players.Length; j++)
                    {
                        if (checkers[i].player == players[j])
                        {
                            balance[j]++;
                        }
                    }
                }
            }
        }
        return balance;
    }

    /// <summary>
    /// Returns true when there is no array or when any checker is moving; the loop stops at the
    /// first moving one.
    /// </summary>
    public static bool IsFuckinShevelyaten()
    {
        bool result = true;
        if (checkers != null)
        {
            result = false;
            for (int i = 0; i < checkers.Length && !result; i++)
            {
                if (checkers[i] != null)
                {
                    result = checkers[i].isMoved;
                }
            }
        }
        return result;
    }

    public static void DestroyCheckers()
    {
        if (checkers != null)
        {
            for (int i = 0; i < checkers.Length; i++)
            {
                if (checkers[i] != null)
                {
                    checkers[i].StartDestroyAnimation();
                }
            }
        }
		checkers = null;
    }

    public static void DestroyCheckersAnimated()
    {
		Debug.Log("Destroy Checkers Animated");
        if (checkers != null)
        {
            for (int i = 0; i < checkers.Length; i++)
            {
                if (checkers[i] != null && !checkers[i].finishAnimation)
                {
                    // rm lies between -1.8 and -0.3. Starting the clip 0.25 s further back and
                    // invoking OnCollision after -rm seconds staggers the removals: rm = -1.0
                    // starts the clip at -1.25 and plays the hit sound after 1.0 s.
                    float rm = -Random.Range(0.3f, 1.8f);
                    checkers[i].animation["destroyAnimation"].time = (rm - 0.25f);
                    checkers[i].Invoke("OnCollision", -rm);
                    checkers[i].StartDestroyAnimation();
                }
            }
            // A copy is kept so that Update can watch the clips finish after checkers is cleared.
            clean_checkers = new Checker[checkers.Length];
            for (int i = 0; i < checkers.Length; i++) { clean_checkers[i] = checkers[i]; }
            checkers = null;
            is_wait_clean = true;

        }
        else
        {
            clean_checkers = null;
            is_wait_clean = false;
        }
    }

    void Update()
    {
        if (is_wait_clean && clean_checkers != null)
        {
            // Despite its name, this flag is set while any old checker still plays an animation;
            // the wait ends only when none does.
            bool is_clean = false;
            for (int i = 0; i < clean_checkers.Length; i++)
            {
                if (clean_checkers[i] != null && clean_checkers[i].animation != null && clean_checkers[i].animation.isPlaying)
                {
                    is_clean = true;
                }
            }
            if (!is_clean)
            {
                clean_checkers = null;
                is_wait_clean = false;
            }
        }
    }
}
