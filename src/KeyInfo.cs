using UnityEngine;

public class KeyInfo
{
    /// <summary>
    /// Holds one key's position, label and finger; the class sets no defaults.
    /// </summary>
    public Vector2 pos;
    public string str;     // 키의 string
    public int finger;   // 키의 손가락

    public KeyInfo() { }
}
