/*
 * Top frame that opens and closes normally on computers but slides vertically on other platforms.
 * A coroutine moves it toward the opposite state, flips the opened flag only on arrival, and
 * clears the running animation. Open and Close restart the slide when called mid-slide in the
 * other direction. On mobile, tab 1 shows the panel buttons and dim, and any other tab hides them
 * and reopens the frame.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using R301;

public class TopFrameWindow : MainWindowBase
{
	public UITexture logo;
	public UICommonButton openPanelButton;
	public UICommonButton closePanelButton;
	public UICommonButton dimButton;
	public Vector3 openPosition;
	public Vector3 closePosition;

	private IEnumerator animator;

	public Vector3 OpenedPosition
	{
		get { return openPosition; }
	}

	public Vector3 ClosedPosition
	{
		get
		{
			// Lowers the closed position by however much the root's design height exceeds 768; a
			// height of 900 lowers it by 132.
			float offset = UIRoot.list[0].manualHeight - 768;
			return new Vector3(closePosition.x, closePosition.y - offset, closePosition.z);
		}
	}

	public override void OnRegisterEvent()
	{
		GUIMain.mainTab.onTab += (idx) =>
		{
			if (!PlatformPluginsManager.IsMobile)
				return;

			bool showPanelButtons = (idx == 1);

			openPanelButton.SetActive(showPanelButtons);

			if (closePanelButton != null)
			{
				closePanelButton.SetActive(showPanelButtons);
			}

			dimButton.SetActive(showPanelButtons);
			logo.enabled = !showPanelButtons;

			if (!showPanelButtons)
			{
				Open();
			}
		};
	}

	public override void OnLoadData()
	{}

	private IEnumerator Animation()
	{
		bool wasOpened = IsOpened;
		Vector3 opened = OpenedPosition;
		Vector3 closed = ClosedPosition;
		Vector3 goal = wasOpened ? closed : opened;
		Vector3 start = wasOpened ? opened : closed;
		// Signed distance to travel; its sign sets the direction of motion.
		float speed = goal.y - start.y;

		while (true)
		{
			// Each frame moves the frame-time fraction × 3 of the full distance. At 60 fps that is
			// about 5 percent per frame, so a slide takes roughly a third of a second.
			float delta = Mathf.Lerp(0f, speed, RealDeltaTime.GetRealTimeDelta() * 3f);
			CachedTransform.localPosition += Vector3.up * delta;

			// Stops once the goal is reached or passed, then snaps exactly to the goal.
			if (!wasOpened && CachedTransform.localPosition.y >= goal.y)
				break;

			if (wasOpened && CachedTransform.localPosition.y <= goal.y)
				break;

			yield return null;
		}

		CachedTransform.localPosition = goal;
		// The flag flips only at the end, so IsOpened reports the starting state throughout the
		// slide.
		_isOpened = !wasOpened;
		animator = null;
	}

	public override void Open()
	{
		if (PlatformPluginsManager.IsComputer)
		{
			base.Open();
			return;
		}

		// Calling Open while opening is already running does nothing, because IsOpened is still
		// false. Calling it during a close stops that slide and starts an opening from wherever
		// the frame stopped.
		if (animator == null && !IsOpened)
		{
			animator = Animation();
			StartCoroutine(animator);
		}
		else if (animator != null && IsOpened)
		{
			Debug.Log("already opened!");
			StopCoroutine(animator);
			_isOpened = false;
			animator = Animation();
			StartCoroutine(animator);
		}

		if (dim != null)
		{
			dimStack.Current = dim;
		}
	}

	public override void Close()
	{
		if (PlatformPluginsManager.IsComputer)
		{
			base.Close();
			return;
		}

		// Mirrors Open: it starts a close when idle and open, and reverses an opening that is
		// under way.
		if (animator == null && IsOpened)
		{
			animator = Animation();
			StartCoroutine(animator);
		}
		else if (animator != null && !IsOpened)
		{
			Debug.Log("already closed!");
			StopCoroutine(animator);
			_isOpened = true;
			animator = Animation();
			StartCoroutine(animator);
		}

		List<UISprite> dims = dimStack.GetData();

		// Removes this frame's own dim sprites from the list GetData returns, walking backwards so
		// that removals do not skip entries.
		for (int i = dims.Count - 1; i >= 0; i--)
		{
			if (dims[i].CachedTransform.parent == CachedTransform)
			{
				dims.Remove(dims[i]);
			}
		}
	}
}
