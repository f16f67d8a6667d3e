/*
 * Holds inspector lists of assets and offers an editor command, DoFullfill, that logs the size
 * limit and loads resources.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class ResCatcher : MonoBehaviour
{
    public AudioClip[] audios;
    public Texture[] textures;
    public Font[] fonts;
    public GameObject[] prefabs;
    public List<UnityEngine.Object> scripts;
    public TextAsset[] texts;

    public int max_size_Mb = 50;

    /// <summary>
    /// ContextMenu adds this command to the component's inspector menu.
    /// </summary>
    [ContextMenu("Fullfill resources")]
    void DoFullfill()
    { UnityEngine.Debug.Log("Fullfill resources for " + max_size_Mb + " Mb");

      List<Texture> l_texs = new List<Texture>(); 

      Texture[] all_objs = Resources.LoadAll("Resources") as Texture[];

      Texture texScreen = Resources.Load("Interface/Textures/full_screen") as Texture;
    }
}
