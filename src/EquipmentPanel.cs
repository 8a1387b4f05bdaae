/*
 * Lists the player's owned gear of one category as buttons, lets the player pick an item, and
 * applies the pick when the window closes. Display fades the panel in and, while content is marked
 * dirty, Initialize starts WaitForInit, which builds subcategory panels of buttons through the
 * Fetch methods. Clicking a button selects it and stores a pending equip action in windowClose;
 * CloseWindow runs that action and then hides, while the cancel paths clear it first. The static
 * PanelOpen event makes opening one panel hide the others, and the static panelInTransition flag,
 * set by Display and cleared at the end of a timed ChangeAlphaTo, blocks Display on every panel
 * meanwhile. Inventory gain events for the panel's category call Clear, which destroys the buttons
 * so the next Display rebuilds them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NorvaDex;
using UnityEngine.Events;
using UnityEngine.UI;
public class EquipmentPanel : MonoBehaviour
{
	/// <summary>
	/// Display raises this with the opening panel; each panel subscribes in OnEnable, and
	/// OnPanelOpen hides every subscriber except the sender.
	/// </summary>
	public static SelectedEvent PanelOpen;

	/// <summary>
	/// When unassigned, ChangeAlphaTo searches the children for it on fade-out and resets its value
	/// to 1.
	/// </summary>
	public Scrollbar scrollBar;
	/// <summary>
	/// True while a timed alpha fade runs; Toggle, Display, Hide and CancelWindow return early
	/// while it is set.
	/// </summary>
	protected bool inTransition;
	public EquipmentType myType;
	public CanvasGroup canvasGroup;
	public GameObject content;
	public GameObject buttonPrefab;
	public GameObject subcategoryPrefab;
	public Text title;

	public enum EquipmentType
	{
		Jig, Bait, Drill, Rod, Lure, Equipment, Hook
	}

	public delegate void ItemEquipped(string itemKey);
	public delegate void SelectedEvent(EquipmentPanel panel);

	[SerializeField]
	private Button btn_equipOk;
	[SerializeField]
	private Button btn_equipCancel;
	[SerializeField]
	protected Button clickBlocker;
	[SerializeField]
	private Material disabledButtonMaterial;

	/// <summary>
	/// Awake sets this to false before calling Hide(0), so Hide's early return is skipped and the
	/// panel is forced to alpha 0.
	/// </summary>
	protected bool hidden = true;
	public float fadeTime = 0.2f;
	/// <summary>
	/// Pending equip action stored by the On...Equip handlers. CloseWindow runs it; the Cancel
	/// button, the cancel key and the click blocker null it first, so the selection is dropped.
	/// </summary>
	private System.Action windowClose;

	public event System.Action onDisplay = () => { };
	public UnityEngine.Events.UnityAction onWindowClose;

	/// <summary>
	/// Seconds in which a second click on the same button closes the window. Awake sets it to 0 in
	/// VR, where Time.time &lt; lastClick + 0 is never true, so double-click closing is off.
	/// </summary>
	protected float doubleClickTime = 0.5f;
	private float lastClick;
	private EquipmentButton lastClickedButton;
	/// <summary>
	/// Button that Display re-selects; set by the Fetch methods from the inventory and by the
	/// pending equip actions.
	/// </summary>
	private EquipmentButton equippedItem;
	// The inventory handlers that the current jig, bait and lure buttons added; they go with the buttons.
	private readonly List<PlayerInventory.InventoryEvent> buttonHandlers = new List<PlayerInventory.InventoryEvent>();

	[SerializeField]
	private BoxCollider boxCollider;
	/// <summary>
	/// Latest fade coroutine; ChangeAlphaTo stops whatever it holds on fade-out just before
	/// deactivating the object.
	/// </summary>
	protected Coroutine alphaCoroutine;

	/// <summary>
	/// Static, so it is shared by all panels.
	/// </summary>
	protected static bool panelInTransition;

	/// <summary>
	/// Set in Start to the 0.7 scale; VROpening grows the panel from zero up to it.
	/// </summary>
	private Vector3 defaultScale = Vector3.one;
	/// <summary>
	/// Zero means not captured yet; VROpening stores the panel's first position here so every later
	/// zoom ends at the same place.
	/// </summary>
	private Vector3 endPos = Vector3.zero;

	protected virtual void Awake()
	{
		if (Configure.Instance.VR)
		{
			doubleClickTime = 0;
		}

		if (canvasGroup == null)
		{
			canvasGroup = gameObject.AddComponent<CanvasGroup>();
		}
		// Hide does nothing while hidden is true, so it is cleared first to make the instant
		// Hide(0) apply.
		hidden = false;
		Hide(0f);
		// The accept key and the OK button both go through CloseWindow, so they apply the pending
		// selection.
		if (btn_equipOk)
		{
			KeyBindings.ActionKey key = KeyBindings.Instance.GetKey("accept");
			if (key != null)
			{
				key.onTriggered += CloseWindow;
			}
			btn_equipOk.onClick.AddListener(() => { CloseWindow(); });

		}
		if (btn_equipCancel)
		{
			// The per-category key, for example "showrods", is bound to CancelWindow, which
			// discards the pending selection.
			string closeCommand = GetCloseCommand();
			KeyBindings.ActionKey key = KeyBindings.Instance.GetKey(closeCommand);
			if (key != null)
			{
				key.onTriggered += CancelWindow;
			}
			// Nulling windowClose before CloseWindow makes Cancel close the panel without
			// equipping anything.
			btn_equipCancel.onClick.AddListener(() => 
			{ 
				windowClose = null;
				CloseWindow();
			});
		}
		if (boxCollider)
		{
			// Stays off until Display enables it in VR.
			boxCollider.enabled = false;
		}
	}

	protected virtual void OnEnable()
	{
		PanelOpen += OnPanelOpen;
	}

	protected virtual void OnDisable()
	{
		// Clears the static flag for all panels, and if content is stale, Clear drops the buttons
		// and their inventory handlers.
		PanelOpen -= OnPanelOpen;
		PanelDisplaying = false;
		if (isDirty)
		{
			Clear();
		}
	}

	/// <summary>
	/// Unsubscribes the inventory handlers, marks the content stale so the next Display rebuilds
	/// it, and destroys every child of content.
	/// </summary>
	protected virtual void Clear()
	{
		UserPlayerConfigure.Instance.UserInventory.onItemGain -= SetDirty;
		UserPlayerConfigure.Instance.UserInventory.onConsumableGain -= SetDirty;
		RemoveButtonHandlers();
		isDirty = true;
		if (content)
		{
			// Indexing by childCount is sound here because Destroy is deferred to the end of the
			// frame, so no child leaves the list during the loop.
			for (int i = 0; i < content.transform.childCount; i++)
			{
				Transform child = content.transform.GetChild(i);
				if (child)
				{
					GameObject.Destroy(child.gameObject);
				}
			}
		}
	}

	private void RemoveButtonHandlers()
	{
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
		// The list does not record which event a handler went to, so each one is removed from all
		// three; removing a delegate that was never added is a no-op in C#.
		foreach (PlayerInventory.InventoryEvent handler in buttonHandlers)
		{
			inventory.onRodEquipped -= handler;
			inventory.onBaitUsed -= handler;
			inventory.onLureUsed -= handler;
		}
		buttonHandlers.Clear();
	}

	/// <summary>
	/// Undoes the key subscriptions made in Awake and drops the button handlers, so neither the key
	/// bindings nor the inventory keep calling into this panel.
	/// </summary>
	private void OnDestroy()
	{
		RemoveButtonHandlers();
		KeyBindings.ActionKey key = KeyBindings.Instance.GetKey("accept");
		if (key != null)
		{
			key.onTriggered -= CloseWindow;
		}
		string closeCommand = GetCloseCommand();
		key = KeyBindings.Instance.GetKey(closeCommand);
		if (key != null)
		{
			key.onTriggered -= CancelWindow;
		}
	}

	protected virtual void Update()
	{
		// Escape hides with a fade without running windowClose.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			Hide(fadeTime);
		}
	}

	protected void OnPanelOpen(EquipmentPanel panel)
	{
		if (panel != this)
		{
			Hide(fadeTime);
		}
	}

	/// <summary>
	/// Runs after Awake's Hide(0); shrinks the panel to 0.7, records that as defaultScale and
	/// deactivates it until Display turns it on.
	/// </summary>
	protected virtual void Start()
	{
		transform.localScale = Vector3.one * 0.7f;
		defaultScale = transform.localScale;
		gameObject.SetActive(false);
	}

	/// <summary>
	/// True means content must be built; WaitForInit clears it, while Clear and SetDirty set it.
	/// </summary>
	protected bool isDirty = true;

	public void Initialize()
	{
		// Coroutines cannot start on an inactive object; in that case nothing runs and isDirty
		// stays set, so the next Display tries again.
		if (gameObject.activeInHierarchy)
		{
			StartCoroutine(WaitForInit());
		}
	}

	protected virtual IEnumerator WaitForInit()
	{
		// isDirty is cleared before the yield, so a second call in the same frame exits here
		// instead of building twice.
		if (!isDirty)
		{
			yield break;
		}
		isDirty = false;
		yield return new WaitForEndOfFrame();
		if (clickBlocker != null)
		{
			// Removing before adding keeps repeated initializations from stacking the same
			// listener.
			clickBlocker.onClick.RemoveListener(OnClickBlockerClicked);
			clickBlocker.onClick.AddListener(OnClickBlockerClicked);
		}
		// The Equipment type only sets a title and builds no buttons.
		switch (myType)
		{
			case EquipmentType.Jig:
				SetTitleText("#GEAR_JIGS");
				FetchJigs();
				break;

			case EquipmentType.Bait:
				SetTitleText("#GEAR_BAITS");
				FetchBaits();
				break;

			case EquipmentType.Hook:
				SetTitleText("#HOOKS");
				FetchHooks();
				break;

			case EquipmentType.Drill:
				SetTitleText("#GEAR_DRILLS");
				FetchDrills();
				break;

			case EquipmentType.Lure:
				SetTitleText("#GEAR_LURES");
				FetchLures();
				break;

			case EquipmentType.Rod:
				SetTitleText("#GEAR_RODS");
				FetchRods();
				break;

			case EquipmentType.Equipment:
				SetTitleText("#GEAR_EQUIPMENT");
				break;
		}

		// Subscribed after building; Clear removes both subscriptions again.
		UserPlayerConfigure.Instance.UserInventory.onItemGain += SetDirty;
		UserPlayerConfigure.Instance.UserInventory.onConsumableGain += SetDirty;
		PanelDisplaying = false;
	}

	/// <summary>
	/// Clicking the blocker outside the panel discards the pending selection and closes.
	/// </summary>
	private void OnClickBlockerClicked()
	{
		windowClose = null;
		CloseWindow();
	}

	/// <summary>
	/// Rebuilds only for gains in the panel's own category; Jig uses ItemManager.IsJig, others
	/// compare item.type, and Equipment never matches. Example: gaining a rod clears a Rod panel,
	/// while gaining a bait leaves it alone. Clear destroys the buttons at once; they are rebuilt
	/// on the next Display.
	/// </summary>
	protected void SetDirty(ItemManager.Item item)
	{
		bool shouldSetDirty = false;
		switch (myType)
		{
			case EquipmentType.Jig:
				if (ItemManager.IsJig(item))
				{
					shouldSetDirty = true;
				}
				break;
			case EquipmentType.Bait:
				shouldSetDirty = item.type == ItemManager.BAIT;
				break;
			case EquipmentType.Hook:
				shouldSetDirty = item.type == ItemManager.HOOK;
				break;
			case EquipmentType.Lure:
				shouldSetDirty = item.type == ItemManager.LURE;
				break;
			case EquipmentType.Drill:
				shouldSetDirty = item.type == ItemManager.DRILL;
				break;
			case EquipmentType.Rod:
				shouldSetDirty = item.type == ItemManager.ROD;
				break;
		}
		if (shouldSetDirty)
		{
			isDirty = true;
			Clear();
		}
	}

	protected virtual void SetTitleText(string translationKey)
	{
		if (title != null)
		{
			title.text = Translate.String(translationKey);
		}
	}

	/// <summary>
	/// Ignored mid-fade; otherwise flips between Hide and Display using the hidden flag.
	/// </summary>
	public virtual void Toggle(float time)
	{
		if (inTransition)
		{
			return;
		}
		if (!hidden)
		{
			Hide(time);
		}
		else
		{
			Display(time);
		}
	}

	/// <summary>
	/// Static and shared by all panels; set true by Display and by fade-ins, false by OnDisable, by
	/// fade-outs and at the end of WaitForInit.
	/// </summary>
	public static bool PanelDisplaying { get; protected set; }

	public virtual void Display(float time)
	{
		// Activated before the guard so that activeInHierarchy reflects only the parents and
		// coroutines can start.
		gameObject.SetActive(true);
		if (!hidden || inTransition || !gameObject.activeInHierarchy || panelInTransition)
		{
			return;
		}

		if (isDirty)
		{
			Initialize();
		}
		// In VR the base Drill panel is placed in front of the headset. Height is the head height
		// plus forward.y*10 clamped to [-10, 0], minus 1: looking level gives one unit below the
		// head, looking straight down gives eleven. With a terrain, height becomes the terrain
		// height sampled at the parent's current position plus scaleY.
		if (Configure.Instance.VR && GetType() == typeof(EquipmentPanel) && myType == EquipmentType.Drill)
		{
			Transform panelParent = transform.parent;
			Transform goggles = SteamVR_Render.Top().offset;

			float scaleY = goggles.lossyScale.y;
			Vector3 pos = goggles.position + goggles.forward * scaleY;
			pos.y = goggles.position.y + Mathf.Clamp(goggles.forward.y * 10, -10, 0) - 1f;

			if (Terrain.activeTerrain)
			{
				pos.y = Terrain.activeTerrain.SampleHeight(panelParent.position) + scaleY;
			}

			panelParent.position = pos;
			// Reparented to the tracking origin with worldPositionStays true, so it keeps the
			// position computed above.
			panelParent.SetParent(SteamVR_Render.Top().origin, true);

			transform.parent.localScale = new Vector3(0.00075f, 0.00075f, 0.00075f);

			// Mirrors the headset through the panel at the panel's height, so the panel's forward
			// axis points horizontally away from the viewer.
			Vector3 lookPosition = panelParent.position + (panelParent.position - goggles.position);
			lookPosition.y = panelParent.position.y;
			panelParent.LookAt(lookPosition);
		}
		if (Configure.Instance.VR && myType != EquipmentType.Drill && GetType() == typeof(EquipmentPanel))
		{
			// Other base-class panels in VR zoom out from the head instead.
			StartCoroutine(VROpening());
		}
		if (Configure.Instance.VR && transform.parent.GetComponent<VRTK.VRTK_UIGraphicRaycaster>())
		{
			transform.parent.GetComponent<VRTK.VRTK_UIGraphicRaycaster>().enabled = true;
		}
		Translate.Children(gameObject);
		// Blocks Display on every panel until a timed fade finishes.
		panelInTransition = true;
		PanelDisplaying = true;
		if (equippedItem != null)
		{
			equippedItem.Select();
		}
		if (!gameObject.activeSelf)
		{
			gameObject.SetActive(true);
		}
		// Raised before the fade starts so the other panels begin hiding while this one fades in.
		if (PanelOpen != null)
		{
			PanelOpen(this);
		}

		hidden = false;
		if (Configure.Instance.VR && boxCollider)
		{
			boxCollider.enabled = true;
		}
		alphaCoroutine = StartCoroutine(ChangeAlphaTo(1, time));
		canvasGroup.interactable = true;
		canvasGroup.blocksRaycasts = true;
		if (clickBlocker != null)
		{
			// The click blocker is used only outside VR.
			clickBlocker.gameObject.SetActive(!Configure.Instance.VR);
		}
		onDisplay();
	}

	/// <summary>
	/// Eases position and scale with lerp = 1 - (1 - t)^2; for example t = 0.5 gives 0.75, so most
	/// of the movement happens early. t grows by 1.5 per second, so the zoom takes about two thirds
	/// of a second.
	/// </summary>
	private IEnumerator VROpening()
	{
		Transform goggles = SteamVR_Render.Top().head;

		Vector3 startPos = goggles.position + goggles.forward * goggles.lossyScale.y * 1.2f;

		if (endPos == Vector3.zero)
		{
			endPos = transform.position;
		}

		float t = 0f;

		//zooms from player's head
		while (t < 1.0f)
		{
			t = Mathf.Clamp01(t);

			float lerp = 1f - t;
			lerp = Mathf.Pow(lerp, 2f);
			lerp = 1f - lerp;

			transform.position = Vector3.Lerp(
				startPos,
				endPos,
				lerp);

			transform.localScale = Vector3.Lerp(
				Vector3.zero,
				defaultScale,
				lerp);

			yield return null;

			t += Time.deltaTime * 1.5f;
		}
	}

	/// <summary>
	/// Overloads with event-handler signatures; the arguments are ignored and the default fade is
	/// used.
	/// </summary>
	public virtual void Hide(PlayerFishingLogic.RodState rodState)
	{
		Hide(fadeTime);
	}

	public virtual void Hide(Player player, Player.PlayerState state)
	{
		Hide(fadeTime);
	}

	public virtual void Hide(float time)
	{
		if (hidden || inTransition)
		{
			return;
		}
		if (Configure.Instance.VR && transform.parent && transform.parent.GetComponent<VRTK.VRTK_UIGraphicRaycaster>())
		{
			transform.parent.GetComponent<VRTK.VRTK_UIGraphicRaycaster>().enabled = true;
		}
		// Outside VR the collider is turned off; in VR it stays as Display left it.
		if (!Configure.Instance.VR && boxCollider)
		{
			boxCollider.enabled = false;
		}
		// Invoked before the fade starts; from CloseWindow it runs after windowClose, so listeners
		// see the new equipment.
		if (onWindowClose != null)
		{
			onWindowClose();
		}

		// Set before the fade so further Hide calls return at once.
		hidden = true;
		alphaCoroutine = StartCoroutine(ChangeAlphaTo(0, time));
	}

	/// <summary>
	/// With time 0 only alpha changes: interactable state, PanelDisplaying and panelInTransition
	/// stay as they were, and the object stays active. Otherwise alpha moves by deltaTime/time each
	/// frame in the direction of sign; with fadeTime 0.2 at 60 frames per second each step is about
	/// 0.083, so roughly twelve frames.
	/// </summary>
	protected virtual IEnumerator ChangeAlphaTo(float value, float time)
	{
		if (time == 0)
		{
			canvasGroup.alpha = value;
			inTransition = false;
			yield break;
		}
		inTransition = true;
		float sign = Mathf.Sign(value - canvasGroup.alpha);
		while (sign * (value - canvasGroup.alpha) > 0)
		{
			canvasGroup.alpha += sign * Time.deltaTime / time;
			yield return null;
		}
		if (value == 0)
		{
			canvasGroup.interactable = false;
			canvasGroup.blocksRaycasts = false;
			PanelDisplaying = false;
			if (scrollBar == null)
			{
				scrollBar = transform.GetComponentInChildren<Scrollbar>();
			}
			if (scrollBar != null)
			{
				scrollBar.value = 1;
			}
			if (clickBlocker != null)
			{
				clickBlocker.gameObject.SetActive(false);
			}
		}
		else
		{
			PanelDisplaying = true;
		}
		// Snaps to the target, since the last step can overshoot.
		canvasGroup.alpha = value;
		inTransition = false;
		panelInTransition = false;
		// Deactivating here triggers OnDisable, which clears PanelDisplaying and clears stale
		// content.
		if (value == 0)
		{
			StopCoroutine(alphaCoroutine);
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Competitions limited to one jig kind show only that group; otherwise all five groups are
	/// built in this order.
	/// </summary>
	protected virtual void FetchJigs()
	{
		CompetitionType type = Game.CurrentCompetition.competitionType;
		if (type == CompetitionType.Only_Mormushka)
		{
			FetchJigs(ItemManager.JIG_MORMUSHKA);
		}
		else if (type == CompetitionType.Only_Balanced)
		{
			FetchJigs(ItemManager.JIG_BALANCE);
		}
		else
		{
			FetchJigs(ItemManager.JIG_MORMUSHKA);
			FetchJigs(ItemManager.JIG_BALANCE);
			FetchJigs(ItemManager.JIG_VERTICAL);
			FetchJigs(ItemManager.JIG_SPOON);
			FetchJigs(ItemManager.JIG_SPINNER);
		}
	}

	/// <summary>
	/// Builds one subcategory panel of buttons for the owned jigs of jigType; each click goes
	/// through OnGearEquip.
	/// </summary>
	protected virtual void FetchJigs(int jigType)
	{
		GameObject myPanel = Instantiate(subcategoryPrefab) as GameObject;
		SubcategoryPanel sp = myPanel.GetComponent<SubcategoryPanel>();
		sp.text.text = ItemManager.GetItemGroupName(jigType);
		ItemManager manager = ItemManager.Instance;
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
		EquipmentButton defaultMormushka = null;
		int itemCount = 0;
		ItemManager.Item item;
		// The equipped rod decides below whether balance and spoon jigs are allowed.
		ItemManager.Item rod = manager.GetItem(inventory.EquippedRod);
		List<ItemManager.Item> list = ItemManager.Instance.GetItemList(jigType);
		for (int i = 0; i < list.Count; i++)
		{
			item = list[i];
			if (!inventory.Contains(item.id))
			{
				continue;
			}
			itemCount++;
			GameObject tmp = Instantiate(buttonPrefab) as GameObject;
			EquipmentButton btnScript = tmp.GetComponent<EquipmentButton>();
			InitButton(btnScript, item.id, item.sprite);
			int type = item.type;
			int jigNum = item.index;
			tmp.GetComponent<Button>().onClick.AddListener(() => {
				OnGearEquip(type, jigNum, btnScript);
			});
			tmp.transform.SetParent(sp.contentHolder.transform, false);
			if (inventory.IsEquipped(item.id))
			{
				btnScript.Select();
				equippedItem = btnScript;
			}
			if (defaultMormushka == null && jigType == ItemManager.JIG_MORMUSHKA)
			{
				defaultMormushka = btnScript;
			}
			var button = tmp.GetComponent<Button>();
			Image img = tmp.GetComponent<Image>();
			// Balance and spoon jigs are greyed out and not clickable while the equipped rod has
			// the "ultralight" detail.
			if (jigType == ItemManager.JIG_BALANCE || jigType == ItemManager.JIG_SPOON)
			{
				if (rod.HasDetail("ultralight"))
				{
					if (button)
					{
						button.interactable = false;
					}
					if(img && btnScript)
					{
						btnScript.itemPicture.material = img.material = disabledButtonMaterial;
					}
					else
					{
						Debug.LogError("Null Image or EquipmentButton: img("+img+") btnScrip:("+btnScript+")");
					}
				}
				// Re-evaluates the button whenever a rod is equipped, so swapping rods while the
				// panel exists updates it; stored in buttonHandlers so Clear and OnDestroy can
				// unsubscribe it.
				PlayerInventory.InventoryEvent onRodEquipped = equippedRod => {
					if (button)
					{
						button.interactable = !equippedRod.HasDetail("ultralight");
					}
					if(img)
					{
						img.material = btnScript.itemPicture.material = button.interactable ? null : disabledButtonMaterial;
					} 
					if (defaultMormushka != null)
					{
						equippedItem = defaultMormushka;
						defaultMormushka.Select();
					}
				};
				buttonHandlers.Add(onRodEquipped);
				inventory.onRodEquipped += onRodEquipped;
			}
		}
		// Groups with no owned item are destroyed instead of being shown empty.
		if (itemCount > 0)
		{
			myPanel.transform.SetParent(content.transform, false);
		}
		else
		{
			Destroy(myPanel);
		}
	}

	/// <summary>
	/// Builds the bait group; the equipped bait is selected and the others show no check mark.
	/// </summary>
	protected virtual void FetchBaits()
	{
		GameObject sp = Instantiate(subcategoryPrefab) as GameObject;
		SubcategoryPanel myPanel = sp.GetComponent<SubcategoryPanel>();
		myPanel.text.text = ItemManager.GetItemGroupName(ItemManager.BAIT);
		ItemManager manager = ItemManager.Instance;
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
		ItemManager.Item item;
		List<ItemManager.Item> list = manager.GetItemList(ItemManager.BAIT);
		int itemCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			item = list[i];
			if (!inventory.Contains(item.id))
			{
				continue;
			}
			itemCount++;
			GameObject tmp = Instantiate(buttonPrefab) as GameObject;
			EquipmentButton btnScript = tmp.GetComponent<EquipmentButton>();
			InitButton(btnScript, item.id, item.sprite);
			int baitIndex = item.index;
			string key = item.id;
			if (inventory.EquippedBait == key)
			{
				btnScript.Select();
			}
			else
			{
				btnScript.SetCheckedImage(false);
			}
			// Keeps the shown count in step with use: with 3 left, using one shows 2; when the
			// amount reaches 0 the button is destroyed.
			PlayerInventory.InventoryEvent onBaitUsed = (usedItem) =>
			{
				if (usedItem.id == key)
				{
					if (inventory.GetConsumableAmount(key) > 0)
					{
						btnScript.Consumables = inventory.GetConsumableAmount(key);
					}
					else
					{
						Destroy(tmp);
					}
				}
			};
			buttonHandlers.Add(onBaitUsed);
			inventory.onBaitUsed += onBaitUsed;
			tmp.GetComponent<Button>().onClick.AddListener(() =>
			{
				OnBaitEquip(ItemManager.BAIT, baitIndex, btnScript);
			});
			tmp.transform.SetParent(myPanel.contentHolder.transform, false);
		}
		if (itemCount > 0)
		{
			sp.transform.SetParent(content.transform, false);
		}
		else
		{
			Destroy(sp);
		}
	}

	/// <summary>
	/// Builds the hook group; clicks go through OnGearEquip and the equipped hook is selected.
	/// </summary>
	protected virtual void FetchHooks()
	{
		GameObject mySubcategory = Instantiate(subcategoryPrefab) as GameObject;
		SubcategoryPanel myPanel = mySubcategory.GetComponent<SubcategoryPanel>();
		ItemManager manager = ItemManager.Instance;
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;

		List<ItemManager.Item> list = manager.GetItemList(ItemManager.HOOK);
		myPanel.text.text = ItemManager.GetItemGroupName(ItemManager.HOOK);

		ItemManager.Item item;

		int itemCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			item = list[i];
			if (!inventory.Contains(item.id))
			{
				continue;
			}
			itemCount++;
			GameObject tmp = Instantiate(buttonPrefab) as GameObject;
			EquipmentButton btnScript = tmp.GetComponent<EquipmentButton>();
			InitButton(btnScript, item.id, item.sprite);
			int hookIndex = item.index;
			tmp.GetComponent<Button>().onClick.AddListener(() =>
			{
				OnGearEquip(ItemManager.HOOK, hookIndex, btnScript);
			});
			tmp.transform.SetParent(myPanel.contentHolder.transform, false);
			if (inventory.EquippedHook == item.id)
			{
				btnScript.Select();
				equippedItem = btnScript;
			}
		}
		if (itemCount > 0)
		{
			mySubcategory.transform.SetParent(content.transform, false);
		}
		else
		{
			Destroy(mySubcategory);
		}
	}

	/// <summary>
	/// Builds the drill group; clicks go through OnDrillEquip, which also checks the player's
	/// state.
	/// </summary>
	protected virtual void FetchDrills()
	{
		GameObject mySubcategory = Instantiate(subcategoryPrefab) as GameObject;
		SubcategoryPanel myPanel = mySubcategory.GetComponent<SubcategoryPanel>();
		ItemManager manager = ItemManager.Instance;
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;

		List<ItemManager.Item> list = manager.GetItemList(ItemManager.DRILL);
		myPanel.text.text = ItemManager.GetItemGroupName(ItemManager.DRILL);

		ItemManager.Item item;

		int itemCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			item = list[i];
			if (!inventory.Contains(item.id))
			{
				continue;
			}
			itemCount++;
			GameObject tmp = Instantiate(buttonPrefab) as GameObject;
			EquipmentButton btnScript = tmp.GetComponent<EquipmentButton>();
			InitButton(btnScript, item.id, item.sprite);
			int drillIndex = item.index;
			tmp.GetComponent<Button>().onClick.AddListener(() =>
			{
				OnDrillEquip(ItemManager.DRILL, drillIndex, btnScript);
			});
			tmp.transform.SetParent(myPanel.contentHolder.transform, false);
			if (inventory.EquippedDrill == item.id)
			{
				btnScript.Select();
				equippedItem = btnScript;
			}
		}
		if (itemCount > 0)
		{
			mySubcategory.transform.SetParent(content.transform, false);
		}
		else
		{
			Destroy(mySubcategory);
		}
	}

	/// <summary>
	/// Walks lure indices 1 to AmountOfLures and builds ids with GetItemID; sprite names are the
	/// prefix plus the index, for example "lure_3". The title comes from "#LURES" rather than the
	/// group name, and no lure button is pre-selected.
	/// </summary>
	protected virtual void FetchLures()
	{
		GameObject sp = Instantiate(subcategoryPrefab) as GameObject;
		SubcategoryPanel myPanel = sp.GetComponent<SubcategoryPanel>();
		myPanel.text.text = Translate.String("#LURES");
		string lureString = "lure_";
		ItemManager manager = ItemManager.Instance;
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
		int itemCount = 0;
		for (int i = 1; i <= manager.AmountOfLures; i++)
		{
			if (!inventory.Contains(manager.GetItemID(ItemManager.LURE, i)))
			{
				continue;
			}
			itemCount++;
			GameObject tmp = Instantiate(buttonPrefab) as GameObject;
			EquipmentButton btnScript = tmp.GetComponent<EquipmentButton>();
			string key = manager.GetItemID(ItemManager.LURE, i);
			InitButton(btnScript, key, lureString + i);
			PlayerInventory.InventoryEvent onLureUsed = (usedItem) =>
			{
				if (usedItem.id == key)
				{
					if (inventory.GetConsumableAmount(key) > 0)
					{
						btnScript.Consumables = inventory.GetConsumableAmount(key);
					}
					else
					{
						Destroy(tmp);
					}
				}
			};
			buttonHandlers.Add(onLureUsed);
			inventory.onLureUsed += onLureUsed;
			int lureIndex = i;
			tmp.GetComponent<Button>().onClick.AddListener(() =>
			{
				OnLureEquip(ItemManager.LURE, lureIndex, btnScript);
			});
			tmp.transform.SetParent(myPanel.contentHolder.transform, false);
		}
		if (itemCount > 0)
		{
			sp.transform.SetParent(content.transform, false);
		}
		else
		{
			Destroy(sp);
		}
	}

	protected virtual void FetchRods()
	{
		GameObject mySubcategory = Instantiate(subcategoryPrefab) as GameObject;
		SubcategoryPanel myPanel = mySubcategory.GetComponent<SubcategoryPanel>();
		ItemManager manager = ItemManager.Instance;
		PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;

		List<ItemManager.Item> list = manager.GetItemList(ItemManager.ROD);
		myPanel.text.text = ItemManager.GetItemGroupName(ItemManager.ROD);

		ItemManager.Item item;

		int itemCount = 0;
		for (int i = 0; i < list.Count; i++)
		{
			item = list[i];
			if (!inventory.Contains(item.id))
			{
				continue;
			}
			itemCount++;
			GameObject tmp = Instantiate(buttonPrefab) as GameObject;
			EquipmentButton btnScript = tmp.GetComponent<EquipmentButton>();
			InitButton(btnScript, item.id, item.sprite);
			int type = item.type;
			int index = item.index;
			tmp.GetComponent<Button>().onClick.AddListener(()=> 
			{
				OnGearEquip(type, index, btnScript);
			});
			tmp.transform.SetParent(myPanel.contentHolder.transform, false);
			if (inventory.EquippedRod == item.id)
			{
				btnScript.Select();
				equippedItem = btnScript;
			}

			// In a competition limited to balanced jigs, which FetchJigs disables for ultralight
			// rods, ultralight rods themselves are greyed out and not clickable.
			if (Game.CurrentCompetition.competitionType == CompetitionType.Only_Balanced)
			{
				var rod = manager.GetItem(item.id);
				var button = tmp.GetComponent<Button>();
				Image img = tmp.GetComponent<Image>();
				if (rod.HasDetail("ultralight"))
				{
					if (button)
					{
						button.interactable = false;
					}
					if (img && btnScript)
					{
						btnScript.itemPicture.material = img.material = disabledButtonMaterial;
					}
					else
					{
						Debug.LogError("Null Image or EquipmentButton: img(" + img + ") btnScrip:(" + btnScript + ")");
					}
				}
			}
		}
		if (itemCount > 0)
		{
			mySubcategory.transform.SetParent(content.transform, false);
		}
		else
		{
			Destroy(mySubcategory);
		}
	}

	/// <summary>
	/// The label is the item key run through Translate, and Init receives the parent's Canvas
	/// component.
	/// </summary>
	protected virtual void InitButton(EquipmentButton btn, string key, string spriteName)
	{
		btn.ItemName = Translate.String(key);
		btn.Init(key, spriteName, transform.parent.GetComponent<Canvas>());
	}

	/// <summary>
	/// Selects at once but equips only when the window closes; the equip also passes the bait index
	/// to JigController. The base class in VR closes right away.
	/// </summary>
	protected void OnBaitEquip(int itemType, int baitIndex, EquipmentButton btnScript)
	{
		btnScript.Select();

		windowClose = () =>
		{
			equippedItem = btnScript;
			string key = ItemManager.Instance.GetItemID(ItemManager.BAIT, baitIndex);
			UserPlayerConfigure.Instance.UserInventory.EquipItem(key);
			JigController.Instance.SetNewBait(baitIndex);
		};
		if (Configure.Instance.VR && GetType() == typeof(EquipmentPanel))
		{
			CloseWindow();
		}
	}

	/// <summary>
	/// Like OnBaitEquip, but only the inventory is updated.
	/// </summary>
	protected void OnLureEquip(int itemType, int lureIndex, EquipmentButton btnScript)
	{
		btnScript.Select();
		windowClose = () =>
		{
			equippedItem = btnScript;
			string key = ItemManager.Instance.GetItemID(ItemManager.LURE, lureIndex);
			UserPlayerConfigure.Instance.UserInventory.EquipItem(key);
		};
		if (Configure.Instance.VR && GetType() == typeof(EquipmentPanel))
		{
			CloseWindow();
		}
	}

	protected void DisableBaitButton(GameObject button)
	{
		Destroy(button);
	}

	/// <summary>
	/// Does nothing while the local player is drilling. Example: clicks at 10.0 and 10.3 seconds
	/// with a 0.5 window close the window on the second click, applying the action stored by the
	/// first; double-click applies only to the base class.
	/// </summary>
	protected void OnDrillEquip(int itemType, int drillIndex, EquipmentButton btnScript)
	{
		UserPlayer user = (UserPlayer)Configure.Instance.CurrentLevel.LocalPlayer;
		if (user.CurrentState == Player.PlayerState.Drilling)
		{
			return;
		}

		btnScript.Select();

		if (lastClickedButton == btnScript && Time.time < lastClick + doubleClickTime && GetType() == typeof(EquipmentPanel))
		{
			CloseWindow();
			return;
		}
		lastClickedButton = btnScript;
		lastClick = Time.time;

		windowClose = () =>
		{
			equippedItem = btnScript;
			string key = ItemManager.Instance.GetItemID(ItemManager.DRILL, drillIndex);
			UserPlayerConfigure.Instance.UserInventory.EquipItem(key);
			// Also equips the drill on the player's drill component.
			user.drill.EquipDrill(drillIndex);
		};
		if (Configure.Instance.VR && GetType() == typeof(EquipmentPanel))
		{
			CloseWindow();
		}
	}

	/// <summary>
	/// Shared by jigs, hooks and rods, with the same double-click rule. The stored action returns
	/// early when the item is already equipped, so choosing the current gear neither re-equips it
	/// nor calls onEquip.
	/// </summary>
	protected void OnGearEquip(int type, int index, EquipmentButton btnScript, System.Action onEquip = null)
	{
		btnScript.Select();

		if (lastClickedButton == btnScript && Time.time < lastClick + doubleClickTime)
		{
			CloseWindow();
			return;
		}
		string key = ItemManager.Instance.GetItemID(type, index);
		lastClickedButton = btnScript;
		lastClick = Time.time;
		windowClose = () =>
		{
			equippedItem = btnScript;
			PlayerInventory inventory = UserPlayerConfigure.Instance.UserInventory;
			if (inventory.IsEquipped(key))
			{
				return;
			}
			inventory.EquipItem(key);
			if (onEquip != null)
			{
				onEquip();
			}
		};
		if (Configure.Instance.VR && GetType() == typeof(EquipmentPanel))
		{
			CloseWindow();
		}
	}

	/// <summary>
	/// Runs the pending action before Hide, so onWindowClose listeners see the new equipment, then
	/// clears it so a later close does not equip again.
	/// </summary>
	public void CloseWindow()
	{
		if (windowClose != null)
		{
			windowClose();
		}
		Hide(fadeTime);
		windowClose = null;
	}

	private void CancelWindow()
	{
		// Key presses while hidden or mid-fade leave a pending selection untouched.
		if (hidden || inTransition)
		{
			return;
		}
		windowClose = null;
		Hide(fadeTime);
	}

	/// <summary>
	/// Builds the key binding name as "show" plus the category, for example Rod gives "showrods";
	/// Equipment returns an empty string.
	/// </summary>
	private string GetCloseCommand()
	{
		string closeCommand = "show";
		switch (myType)
		{
			case EquipmentType.Jig:
				closeCommand += "jigs";
				break;

			case EquipmentType.Bait:
				closeCommand += "baits";
				break;

			case EquipmentType.Drill:
				closeCommand += "drills";
				break;

			case EquipmentType.Lure:
				closeCommand += "lures";
				break;

			case EquipmentType.Rod:
				closeCommand += "rods";
				break;

			case EquipmentType.Hook:
				closeCommand += "hooks";
				break;

			default:
				return string.Empty;
		}
		return closeCommand;
	}
}
