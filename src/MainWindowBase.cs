/*
 * Base for top-level windows. It collects its child sub-windows, gives each one a back-reference,
 * and forwards event registration and data loading to them. Opening also recentres the window and
 * shows its tutorial overlay. OnFindSubWindow must run before OnRegisterEvent or OnLoadData,
 * because both iterate the array it fills.
 */
using UnityEngine;
using R301;

public abstract class MainWindowBase : Standard.Window, ITutorialOperator
{
	private LauncherMain _guiMain;
	public LauncherMain GUIMain
	{
		get
		{
			// Resolved lazily, so the lookup works once the shared GUI instance exists; it stays
			// null if that instance is not a LauncherMain.
			if (_guiMain == null)
			{
				_guiMain = GUIMainBase.Instance as LauncherMain;
			}
			
			return _guiMain;
		}
	}

	public TutorialWindow tutorialWindow;
	protected SubWindowBase[] subWindows;

	public virtual void OnFindSubWindow()
	{
		subWindows = CachedTransform.GetComponentsInChildren<SubWindowBase>();
		
		for (int i = 0; i < subWindows.Length; ++i)
		{
			subWindows[i].parentWindow = this;
		}
	}

	public virtual void OnRegisterEvent()
	{
		for (int i = 0; i < subWindows.Length; i++)
		{
			subWindows[i].OnRegisterEvent();
		}
	}

	public virtual void OnLoadData()
	{
		for (int i = 0; i < subWindows.Length; i++)
		{
			subWindows[i].OnLoadData();
		}
	}

	public override void Open()
	{
		base.Open();
		// Resets x and y to zero and keeps the current depth (z).
		CachedTransform.localPosition = new Vector3(0, 0, CachedTransform.localPosition.z);
		
	    OpenTutorial();
	}

	public override void Close()
	{
		base.Close();

	    CloseTutorial();
	}

    private bool _tutorialHide;
    public bool TutorialHide
    {
        get { return _tutorialHide; }
        set
        {
            _tutorialHide = value;

            // Setting true hides the overlay at once; setting false shows nothing until the next
            // OpenTutorial.
            if (value)
                tutorialWindow.Hide();
        }
    }

    public virtual bool TutorialCondition() { return true; }

    public void OpenTutorial(Transform target = null)
    {
        if (!IsOpened)
            return;

        if (tutorialWindow == null)
            return;

        if (TutorialHide)
        {
            tutorialWindow.Hide();
            return;
        }

        // The overlay is shown only while no dim overlay is active.
        if (!IsActiveDim())
        {
            tutorialWindow.Show();
        }
    }

    public void CloseTutorial()
    {
        if (tutorialWindow == null)
            return;

        tutorialWindow.Hide();
    }
}
