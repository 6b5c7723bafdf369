// Stand-in for the NGUI widget library: its widgets draw nothing and hold their state.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text;
    public Color color;
}

public class UISprite : MonoBehaviour
{
    public Transform CachedTransform { get { return transform; } }
}

public class UISlicedSprite : UISprite
{
}

public class UITexture : MonoBehaviour
{
    /// <summary>The texture shown.</summary>
    public Texture2D mainTexture;
}

public class UIRoot : MonoBehaviour
{
    public static List<UIRoot> list = new List<UIRoot>();
    public int manualHeight = 768;

    void Awake() { list.Add(this); }
    void OnDestroy() { list.Remove(this); }
}

public class UIPopupList : MonoBehaviour
{
    private string mSelection;
    public Action<string> onSelectionChange;

    /// <summary>Setting a new selection raises onSelectionChange with it.</summary>
    public string selection
    {
        get { return mSelection; }
        set
        {
            if (mSelection == value)
                return;
            mSelection = value;
            if (onSelectionChange != null)
                onSelectionChange(value);
        }
    }
}
