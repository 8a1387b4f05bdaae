/*
 * Holds references to a controller's button labels and tooltip objects, which the controller
 * scripts switch on and off; the optional model is hidden on Awake.
 */
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// Objects to show under ui object
/// </summary>
public class ControllerUIObjects : MonoBehaviour
{
    [SerializeField]
    GameObject model;
    public GameObject trigger, trackpad, menubutton, extra;

    [Header("Tooltips")]
    public GameObject triggerTooltip;
    public GameObject padDownTooltip;
    public GameObject padUpTooltip;
    public GameObject menuTooltip;

    void Awake()
    {
        if (model)
            model.SetActive(false);
    }
}
