/*
 * Windows that show and hide by switching their game object on and off, with one dim stack shared
 * by every window. Open puts the window's dim on top of the stack and Close takes it out.
 * IsActiveDim first drops dims that were destroyed, then reports whether any are left. OK and
 * Cancel each run their callback and then close the window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace R301
{
    public static class Standard
    {
        /// <summary>
        /// A window that opens and closes, with OK and Cancel and an optional dim shown behind it.
        /// </summary>
        public class Window : MonoBehaviour
        {
            /// <summary>
            /// This field is static, so every window of every subclass shares this one stack.
            /// </summary>
            protected static DimStack dimStack = new DimStack();

            public UISprite dim;
            public bool openOnStart;
            public Action onOK;
            public Action onCancel;

            protected bool _isOpened;

            public bool IsOpened
            {
                get { return _isOpened; }
            }

            public Transform CachedTransform
            {
                get { return transform; }
            }

            protected virtual void Awake()
            {
            }

            protected virtual void Start()
            {
                if (openOnStart)
                    Open();
            }

            /// <summary>
            /// Shows the window and its dim; a window that holds a tab group opens its default tab.
            /// </summary>
            public virtual void Open()
            {
                _isOpened = true;
                gameObject.SetActive(true);

                // Setting Current moves a dim that is already in the stack to the top instead of
                // adding it a second time.
                if (dim != null)
                    dimStack.Current = dim;

                var tabs = GetComponent<UITabButtonGroup>();
                // This opens buttons[defaultTabIndex], and an index outside the list throws; Tab
                // then closes the other tab windows.
                if (tabs != null)
                    tabs.Tab(tabs.buttons[tabs.defaultTabIndex]);
            }

            public virtual void Close()
            {
                _isOpened = false;
                gameObject.SetActive(false);

                // List.Remove finds the dim wherever it sits, so a dim that is not on top is
                // removed too.
                if (dim != null)
                    dimStack.GetData().Remove(dim);
            }

            public bool IsActiveDim()
            {
                // A destroyed dim compares equal to null, so dims destroyed without Close are
                // dropped here before the count.
                dimStack.GetData().RemoveAll(d => d == null);
                return dimStack.GetData().Count > 0;
            }

            public void ClickOK()
            {
                // The callback runs while the window is still open; Close then runs even when no
                // callback is set.
                if (onOK != null)
                    onOK();
                Close();
            }

            public void ClickCancel()
            {
                if (onCancel != null)
                    onCancel();
                Close();
            }
        }

        /// <summary>
        /// The dims showing, the last one on top.
        /// </summary>
        public class DimStack
        {
            private readonly List<UISprite> _data = new List<UISprite>();

            public UISprite Current
            {
                // When the stack is empty this gives null; after pushing A and then B, it gives B.
                get { return _data.Count > 0 ? _data[_data.Count - 1] : null; }
                set
                {
                    // First remove, then add: pushing A, B and then A again leaves B under A.
                    _data.Remove(value);
                    _data.Add(value);
                }
            }

            public List<UISprite> GetData()
            {
                return _data;
            }
        }
    }
}
