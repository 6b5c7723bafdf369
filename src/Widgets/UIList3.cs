using System;
using System.Collections.Generic;
using UnityEngine;

public enum SelectedState
{
    None,
    Selected1
}

public enum ItemEventState
{
    None,
    Pressed,
    Released
}

public static class ItemsRootFocuser
{
    /// <summary>
    /// Set while a popup over the list is open, so that the list does not take the focus.
    /// </summary>
    public static bool focuserStop;
}

/// <summary>
/// One row's data: its attributes line up with the row's widgets.
/// </summary>
public class DataListItem
{
    public object[] attributes;

    public DataListItem(int count)
    {
        attributes = new object[count];
    }
}

public abstract class UIItemBase : MonoBehaviour
{
    public UIItemsRootControl root;
    public ItemEventState EventState { get; protected set; }

    protected DataListItem _data;

    public DataListItem GetData()
    {
        return _data;
    }

    /// <summary>
    /// A press picks the row.
    /// </summary>
    public void OnPress(bool isDown)
    {
        EventState = isDown ? ItemEventState.Pressed : ItemEventState.Released;

        if (isDown)
            root.Pick(this, SelectedState.Selected1);
    }

    public void OnDoubleClick()
    {
        root.Pick(this, SelectedState.Selected1);

        if (root.onDoublePick != null)
            root.onDoublePick(this);
    }
}

/// <summary>
/// A list of rows, one of which may be picked.
/// </summary>
public abstract class UIItemsRootControl : MonoBehaviour
{
    public enum AutoFocus
    {
        None,
        PickAndFocused
    }

    public List<UIItemBase> items = new List<UIItemBase>();
    private UIItemBase _picked;

    public Action<UIItemBase> onPick;
    public Action<UIItemBase> onDoublePick;

    public int ItemCount
    {
        get { return items.Count; }
    }

    public bool IsPicked
    {
        get { return _picked != null; }
    }

    public UIItemBase PickedFirst
    {
        get { return _picked; }
    }

    public void Clear()
    {
        foreach (var item in items)
            item.transform.parent = null;

        items.Clear();
        _picked = null;
    }

    public void Pick(UIItemBase item, SelectedState state)
    {
        _picked = item;

        if (onPick != null)
            onPick(item);
    }

    /// <summary>
    /// Removes the picked row.
    /// </summary>
    public void Delete()
    {
        if (_picked == null)
            return;

        _picked.transform.parent = null;
        items.Remove(_picked);
        _picked = null;
    }
}

public class UIList3 : UIItemsRootControl
{
    /// <summary>
    /// The widget type of each column of a row; null where the row has none.
    /// </summary>
    public Type[] rowLayout = new Type[0];

    public UIListItem3 AddItem()
    {
        var row = new GameObject("Row" + items.Count);
        row.transform.parent = transform;

        var item = row.AddComponent<UIListItem3>();
        item.root = this;
        item.widgets = new MonoBehaviour[rowLayout.Length];

        for (int i = 0; i < rowLayout.Length; i++)
        {
            if (rowLayout[i] == null)
                continue;

            var widget = new GameObject(row.name + "." + i);
            widget.transform.parent = row.transform;
            item.widgets[i] = (MonoBehaviour) widget.AddComponent(rowLayout[i]);
        }

        items.Add(item);
        return item;
    }

    public void Bind(int index, DataListItem data)
    {
        ((UIListItem3) items[index]).Bind(data);
    }

    /// <summary>
    /// Shows each row's data in its widgets, and picks the first row shown when asked.
    /// </summary>
    public void UpdateItems(int start, AutoFocus autoFocus)
    {
        for (int i = start; i < items.Count; i++)
            ((UIListItem3) items[i]).Show();

        if (autoFocus == AutoFocus.PickAndFocused && start < items.Count)
            Pick(items[start], SelectedState.Selected1);
    }
}

public class UIListItem3 : UIItemBase
{
    public MonoBehaviour[] widgets;

    public MonoBehaviour GetRowWidget(int index)
    {
        return index < widgets.Length ? widgets[index] : null;
    }

    public void Bind(DataListItem data)
    {
        _data = data;
    }

    /// <summary>
    /// A string goes in a label, a texture in a texture widget; a bool shows or hides the widget's
    /// drawing.
    /// </summary>
    public void Show()
    {
        for (int i = 0; i < _data.attributes.Length && i < widgets.Length; i++)
        {
            var value = _data.attributes[i];
            var widget = widgets[i];

            if (widget == null || value == null)
                continue;

            if (value is string && widget is UILabel)
                ((UILabel) widget).text = (string) value;
            else if (value is Texture2D && widget is UITexture)
                ((UITexture) widget).mainTexture = (Texture2D) value;
            else if (value is bool)
                widget.enabled = (bool) value;
        }
    }
}
