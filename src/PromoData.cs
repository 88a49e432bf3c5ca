using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// Serializable so it can be filled from JSON or the inspector.
/// </summary>
[Serializable]
public class PromoData
{
    /// <summary>
    /// PlayLink and ImgLink are separate lists, paired by index.
    /// </summary>
    public List<string> PlayLink = new List<string>();
    public List<string> ImgLink = new List<string>();
}
