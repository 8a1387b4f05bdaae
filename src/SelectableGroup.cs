/*
 * Keeps one selected button within a group, like a radio set, and sends the Unity UI select,
 * deselect and submit events for it. Buttons listed in the inspector or added through Add get
 * click listeners that call SelectObject. SelectObject clears the event system's selection,
 * deselects and unhighlights the previous choice, then selects and highlights the new one.
 * SelectFirst and SubmitFirst act on the first entry that isn't missing, and Clear empties the
 * group so that it can be refilled through Add.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using NorvaDex;

public class SelectableGroup : MonoBehaviour
{
    [SerializeField]
    protected List<GameObject> groupObjects;
    [SerializeField]
    GameObject selected;

    public GameObject Selected
    {
        get
        {
            return selected;
        }
    }

    void Start()
    {
        if (groupObjects == null || groupObjects.Count <= 0)
        {
            return;
        }

        for (int i = 0; i < groupObjects.Count; i++)
        {
            if (groupObjects[i])
            {
                Button tmp = groupObjects[i].GetComponent<Button>();
                if (tmp)
                {
                    // tmp is declared inside the loop, so each listener captures its own button.
                    tmp.onClick.AddListener(() =>
                    {
                        SelectObject(tmp);
                    }
                    );
                }
            }
        }

    }

    public void Init(int objectsAmount)
    {
        groupObjects = new List<GameObject>();
    }

    void OnPointerExit(BaseEventData data)
    {
        ScreenManager.Instance.EventSystem.SetSelectedGameObject(null);
    }

    public void SelectFirst()
    {
        if (groupObjects == null)
        {
            return;
        }

        for (int i = 0; i < groupObjects.Count; i++)
        {
            if (groupObjects[i])
            {
                SelectObject(groupObjects[i]);
                break;
            }
        }
    }

    /// <summary>
    /// Nothing is submitted when the group has no usable entry.
    /// </summary>
    public void SubmitFirst()
    {
        SelectFirst();
        if (selected == null)
        {
            return;
        }
        ExecuteEvents.Execute<ISubmitHandler>(selected, new BaseEventData(ScreenManager.Instance.EventSystem), ExecuteEvents.submitHandler);
    }

    public void Deselect()
    {
        if (groupObjects == null)
        {
            return;
        }

        selected = null;

        for (int i = 0; i < groupObjects.Count; i++)
        {
            ExecuteEvents.Execute<IDeselectHandler>(groupObjects[i], new BaseEventData(EventSystem.current), ExecuteEvents.deselectHandler);
        }
    }

    /// <summary>
    /// obj must carry a Button, and clicking that Button selects obj within this group.
    /// </summary>
    public void Add(GameObject obj)
    {
        if (groupObjects == null)
        {
            groupObjects = new List<GameObject>();
        }

        for (int i = 0; i < groupObjects.Count; i++)
        {
            if (!groupObjects[i])
            {
                break;
            }
        }

        groupObjects.Add(obj);

        Button btn = obj.GetComponent<Button>();
        btn.onClick.AddListener(() =>
        {
            {
                SelectObject(btn);
            }
        }
        );
    }

    /// <summary>
    /// Deselects everything and empties the group; a positive count replaces the list with a new
    /// empty one.
    /// </summary>
    public void Clear(int count = -1)
    {
        Deselect();
        ScreenManager.Instance.EventSystem.SetSelectedGameObject(null);

        if (groupObjects != null)
        {
            groupObjects.Clear();
        }

        selected = null;

        if (count > 0)
        {
            Init(count);
        }
    }

    /// <summary>
    /// Selects the Selectable on obj, then sends a submit event to the group's selection.
    /// </summary>
    public void SubmitObjectSelection(GameObject obj)
    {
        SelectObject(obj.GetComponent<Selectable>());
        ExecuteEvents.Execute<ISubmitHandler>(selected, new BaseEventData(ScreenManager.Instance.EventSystem), ExecuteEvents.submitHandler);
    }

    public void SelectObject(GameObject obj)
    {
        Selectable objSelect = obj.GetComponent<Selectable>();
        if (objSelect)
        {
            SelectObject(objSelect);
        }
    }

    /// <summary>
    /// The event system's selection is cleared first, so the group's selected field holds the only
    /// selection.
    /// </summary>
    public void SelectObject(Selectable obj)
    {
        ScreenManager.Instance.EventSystem.SetSelectedGameObject(null);
        
        if (selected)
        {
            OverrideHoverButton oldOverride = selected.GetComponent<OverrideHoverButton>();
            if (oldOverride)
            {
                oldOverride.ShouldBeHighlighted = false;
            }
            ExecuteEvents.Execute<IDeselectHandler>(selected, new BaseEventData(EventSystem.current), ExecuteEvents.deselectHandler);
            selected = null;
        }

        // Only objects that belong to the group become selected, and the first matching entry is
        // used.
        for (int i = 0; i < groupObjects.Count; i++)
        {
            if (obj.gameObject == groupObjects[i])
            {
                selected = groupObjects[i];
                ExecuteEvents.Execute<ISelectHandler>(selected, new BaseEventData(EventSystem.current), ExecuteEvents.selectHandler);
                OverrideHoverButton overrideButton = selected.GetComponent<OverrideHoverButton>();
                if (overrideButton)
                {
                    overrideButton.Highlight();
                }
                break;
            }
        }
    }
}
