using System;
using System.Collections.Generic;
using UnityEngine;

public static class WidgetExtensions
{
    /// <summary>
    /// Shows or hides the widget's object.
    /// </summary>
    public static void SetActive(this Component widget, bool active)
    {
        widget.gameObject.SetActive(active);
    }
}

public class UICommonButton : MonoBehaviour
{
    public Action onClick;

    public void OnClick()
    {
        if (onClick != null)
            onClick();
    }
}

/// <summary>
/// A button in a list row: a press picks the row before the click.
/// </summary>
public class UIScrollableButton : UICommonButton
{
    public Action onPressDown;

    public void OnPress(bool isDown)
    {
        if (isDown && onPressDown != null)
            onPressDown();
    }
}

public class UITabButton2 : UICommonButton
{
    public UITabButtonGroup tabGroup;
    public R301.Standard.Window window;

    public new void OnClick()
    {
        tabGroup.Tab(this);
        base.OnClick();
    }
}

/// <summary>
/// Tabs whose windows open one at a time.
/// </summary>
public class UITabButtonGroup : MonoBehaviour
{
    public int defaultTabIndex;
    public List<UITabButton2> buttons = new List<UITabButton2>();
    public Action<int> onTab;

    public void Tab(UITabButton2 button)
    {
        foreach (var other in buttons)
        {
            if (other != button && other.window.IsOpened)
                other.window.Close();
        }

        button.window.Open();

        if (onTab != null)
            onTab(buttons.IndexOf(button));
    }
}

public class UIToggleButton : MonoBehaviour
{
    private bool _isChecked;
    public Action<bool> onCheck;

    /// <summary>
    /// Setting the state raises onCheck with it.
    /// </summary>
    public bool IsChecked
    {
        get { return _isChecked; }
        set
        {
            _isChecked = value;
            if (onCheck != null)
                onCheck(value);
        }
    }

    public void OnClick()
    {
        IsChecked = !IsChecked;
    }
}

/// <summary>
/// A label that names a key's shortcut; all of them show or hide together.
/// </summary>
public class UIShortcutLabel : MonoBehaviour
{
    private static readonly List<UIShortcutLabel> labels = new List<UIShortcutLabel>();

    private void Awake()
    {
        labels.Add(this);
    }

    private void OnDestroy()
    {
        labels.Remove(this);
    }

    public static void SetActive(bool active)
    {
        foreach (var label in labels)
            label.gameObject.SetActive(active);
    }
}

public class UITextViewer : MonoBehaviour
{
    public string Text { get; set; }
}
