// Stand-in for the Kiip rewards SDK (KiipComponent): no moment is ever ready, so saveMoment calls
// NotReadyAction.
using System;
using UnityEngine;

public class KiipComponent
{
    public static Action NotReadyAction = null;

    public static void saveMoment(string momentId)
    {
        Debug.Log("Kiip stand-in: moment " + momentId + " not ready");
        if (NotReadyAction != null)
        {
            NotReadyAction();
        }
    }
}
