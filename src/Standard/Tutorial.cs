/*
 * A hint object that shows and hides by switching its game object on and off, and an interface
 * that declares a hide flag, a condition test, and calls that open a hint, optionally at a target
 * transform, and close it.
 */
using UnityEngine;

namespace R301
{
    /// <summary>
    /// A hint shown over a window.
    /// </summary>
    public class TutorialWindow : MonoBehaviour
    {
        public Transform CachedTransform
        {
            get { return transform; }
        }

        public void Show()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }

    public interface ITutorialOperator
    {
        bool TutorialHide { get; set; }
        bool TutorialCondition();
        void OpenTutorial(Transform target = null);
        void CloseTutorial();
    }
}
