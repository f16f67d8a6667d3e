/*
 * Registers connect and disconnect delegates at Start that only log the result; ButtonRect sizes
 * rectangles in tenths of the screen.
 */
using UnityEngine;

public class ServerConsole : MonoBehaviour 
{

    void Start()
    {
        ConnectionManager.SetReceiver(
              delegate(bool result)
              {
                  Debug.Log("Login " + result);
              },
            delegate(DisconnectReason disconnectReason)
            {
                Debug.Log("Logout " + disconnectReason.ToString());
            });
    }

    /// <summary>
    /// Units are tenths of the screen, e.g. ButtonRect(2,3) on 1000x500 gives Rect(200,150,100,50).
    /// </summary>
    Rect ButtonRect(float x, float y, float w = 1f, float h = 1f)
    {
        return new Rect(Screen.width * 0.1f * x, Screen.height * 0.1f * y, Screen.width * 0.1f * w, Screen.height * 0.1f * h);
    }

    void OnGUI()
    {
    }

}
