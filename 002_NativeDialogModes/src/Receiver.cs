/*
 * Parameterless callback; the screens wrap their own Destroy in one and pass it to the animator's
 * PlayToEnd.
 */
using UnityEngine;

public delegate void Receiver();
