/*
 * Base for panels hosted by a main window. Subclasses supply event registration and data loading,
 * which the parent calls, and opening or closing the panel shows or hides an attached tutorial
 * overlay.
 */
using UnityEngine;
using R301;

public abstract class SubWindowBase : Standard.Window, ITutorialOperator
{
	private LauncherMain _guiMain;
	public LauncherMain GUIMain
	{
		get
		{
			if (_guiMain == null)
			{
				_guiMain = GUIMainBase.Instance as LauncherMain;
			}
			
			return _guiMain;
		}
	}

	[HideInInspector]
	public MainWindowBase parentWindow;
	public TutorialWindow tutorialWindow;

	public abstract void OnRegisterEvent();
	public abstract void OnLoadData();

    private bool _tutorialHide;
    public bool TutorialHide
    {
        get { return _tutorialHide; }
        set
        {
            _tutorialHide = value;

            // Setting true hides the overlay at once and makes OpenTutorial keep it hidden;
            // setting false shows nothing until OpenTutorial runs again.
            if (value)
                tutorialWindow.Hide();
        }
    }

	public override void Open()
	{
        base.Open();

	    OpenTutorial();
	}

	public override void Close()
	{
        base.Close();
        
        CloseTutorial();
	}

	#region ITutorialOperator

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

	    if (target != null)
	    {
			var pos = target.position;
			// Moves the overlay to the target in x and y while keeping its own depth.
			tutorialWindow.CachedTransform.position = new Vector3(pos.x, pos.y, tutorialWindow.CachedTransform.position.z);
		}

	   // When TutorialCondition fails the overlay is hidden; when it holds but a dim overlay is
	   // active, the overlay is left as it was.
	   if (TutorialCondition())
	   {
	       if (!IsActiveDim())
	       {
	           tutorialWindow.Hide();
	           tutorialWindow.Show();
	       }
	   }
	   else
	   {
	       tutorialWindow.Hide();
	   }
	}

	public void CloseTutorial()
	{
        if (tutorialWindow == null)
	        return;

        tutorialWindow.Hide();
	}
	#endregion
}
