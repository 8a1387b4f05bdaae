/*
 * Shows a scroll bar only when its content is taller than the container. At Start it attaches a
 * ChangeListener to the content. The listener hears each size change of the content's rect, waits
 * until the end of the frame so that layout has settled, and passes the new rect back to
 * OnContentSizeChange. If any reference is missing, the component removes itself before attaching
 * anything.
 */
using System.Collections;
using UnityEngine;

public class ScrollbarEnabler : MonoBehaviour
{
    public class ChangeListener : MonoBehaviour
    {
        private RectTransform myTrans;
        private ScrollbarEnabler enabler;

        /// <summary>
        /// False until Start has run, so size changes raised while the listener is being added are
        /// ignored.
        /// </summary>
        private bool isPlaying;

        void Start()
        {
            isPlaying = true;
        }

        void OnDestroy()
        {
            isPlaying = false;
        }

        public void Init(ScrollbarEnabler enabler)
        {
            this.enabler = enabler;
            myTrans = GetComponent<RectTransform>();
        }

        private void OnRectTransformDimensionsChange()
        {
            if (!isPlaying)
            {
                return;
            }

            if (enabler == null)
            {
                Debug.LogError("Enabler not initialized");
                return;
            }

            // Coroutines can't start on inactive objects, and an inactive enabler is not updated.
            if (gameObject.activeInHierarchy && enabler.gameObject.activeInHierarchy)
            {
                StartCoroutine(WaitEndOfFrame());
            }
        }

        IEnumerator WaitEndOfFrame()
        {
            yield return new WaitForEndOfFrame();
            enabler.OnContentSizeChange(myTrans.rect);
            yield return null;
        }
    }

    [SerializeField]
    RectTransform container;
    [SerializeField]
    RectTransform content;
    [SerializeField]
    GameObject scrollbar;

    private bool enableScrollbar;

    void Start()
    {
        if (!container || !content || !scrollbar)
        {
            Destroy(this);
            return;
        }

        ChangeListener cl = content.gameObject.AddComponent<ChangeListener>();

        cl.Init(this);
    }

    void OnContentSizeChange(Rect newSize)
    {
        // Size changes that occur while either object is switched off are skipped; the check runs
        // again on the next change.
        if (!content.gameObject.activeSelf || !container.gameObject.activeSelf)
        {
            return;
        }

        // A container 400 high with content 520 high turns the scroll bar on, and content 400 high
        // or less turns it off. SetActive is only called when the state changes.
        enableScrollbar = container.rect.height < newSize.height;
        if (enableScrollbar != scrollbar.activeSelf)
        {
            scrollbar.SetActive(enableScrollbar);
        }
    }
}
