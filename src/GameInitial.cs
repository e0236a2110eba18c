/*
 * Sets a windowed 1024 by 768 resolution once when the runtime starts.
 */
using UnityEngine;
using UnityEngine.Playables;
using DG.Tweening;
using LitJson;
using UnityEngine.UI;

public class GameInitial
{
    [RuntimeInitializeOnLoadMethod]
    static void OnRuntimeMethodLoad()
    {
        Screen.SetResolution(1024,768,false);
    }
}
