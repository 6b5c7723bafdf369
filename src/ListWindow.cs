/// <summary>
/// Abstract sub-window base that gives each list window a UIList3 field.
/// </summary>
public abstract class ListWindow : SubWindowBase
{
    public UIList3 swList;
}
