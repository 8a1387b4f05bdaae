/*
 * Runs the market buy popup. It builds three shop panels (jigs, equipment, baits) from one prefab,
 * wires each to its tab button, and displays the jig panel first. In VR, activating the popup
 * enables a VRTK UI raycaster found among its siblings, and deactivating disables it again.
 */
using NorvaDex;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

using VRTK;
using VRTK.UnityEventHelper;

public class PopupMarketBuy : PopupScreen {
    public GameObject equipmentPanelsParent;
    public GameObject shopEquipmentPanelPrefab;

    [SerializeField] private Button jigsTab;
    [SerializeField] private Button equipmentTab;
    [SerializeField] private Button baitsTab;

    private GameObject clone;

	public override void OnActivate()
	{
		base.OnActivate();
        if(!Configure.Instance.VR) return;
        // Scans the parent's children, including this popup, and stops at the first raycaster
        // found, so only that one is switched.
        for(int i = 0;i < transform.parent.childCount;i++) {
            VRTK_UIGraphicRaycaster graphicsRaycaster = transform.parent.GetChild(i).GetComponent<VRTK_UIGraphicRaycaster>();
            if(graphicsRaycaster != null) {
                graphicsRaycaster.enabled = true;
                return;
            }
        }
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
        if(!Configure.Instance.VR) return;
        for(int i = 0;i < transform.parent.childCount;i++) {
            VRTK_UIGraphicRaycaster graphicsRaycaster = transform.parent.GetChild(i).GetComponent<VRTK_UIGraphicRaycaster>();
            if(graphicsRaycaster != null) {
                graphicsRaycaster.enabled = false;
                return;
            }
        }
	}

    /// <summary>
    /// Only the jig panel is displayed at start; the other two wait for their tab click.
    /// </summary>
    public override void Start() {
        base.Start();
        ShopEquipmentPanel equipmentPanel = CreatePanel(EquipmentPanel.EquipmentType.Jig, jigsTab);
        CreatePanel(EquipmentPanel.EquipmentType.Equipment, equipmentTab);
        CreatePanel(EquipmentPanel.EquipmentType.Bait, baitsTab);

        equipmentPanel.Display(0.2f);
    }

    /// <summary>
    /// The clone field is overwritten on each call and ends up holding the last panel made. Passing
    /// false to SetParent keeps the prefab's local layout. The lambda captures this call's panel,
    /// so each tab shows its own panel.
    /// </summary>
    private ShopEquipmentPanel CreatePanel(EquipmentPanel.EquipmentType type, Button selectorBtn) {
        clone = Instantiate(shopEquipmentPanelPrefab);
        clone.transform.SetParent(equipmentPanelsParent.transform, false);
        ShopEquipmentPanel panel = clone.GetComponent<ShopEquipmentPanel>();
        panel.myType = type;
        selectorBtn.onClick.AddListener(() => panel.Display(0.2f));

        return panel;
    }
}
