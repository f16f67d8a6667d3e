/*
 * Callback that receives a server response as a JSON string.
 */
using UnityEngine;
public delegate void ServerResponseDelegate(string jsonString);
