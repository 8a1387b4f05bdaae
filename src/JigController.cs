/*
 * Manages the physical jig on the fishing line. Awake creates one hidden base object per jig type
 * from Resources. Initialize shows the equipped base, gives it its mesh and material, and parents
 * every base under the line end, joined to it. Inventory events call SetJig and SetHook, and
 * SetBait handles bait the same way: each shows a timer and, while this object is active, waits
 * for the scene's gear-change coroutine before swapping models. The jig and baitObject fields are
 * shared state that each step reads and replaces, and Initialize must run first because the other
 * methods use scene and lineEnd.
 */
using UnityEngine;
using NorvaDex;
using System.Collections;

/*
	Controls specific items in the Fishing Scene throughout the duration of the game
	Handles Switching and Placement of Specific objects during runtime
*/
public class JigController:MonoBehaviour
{
#pragma warning disable 649
	/// <summary>
	/// Assigned in every Awake and read through Instance.
	/// </summary>
	private static JigController instance;
	/// <summary>
	/// The base object currently shown; Initialize and ModifyCurrentJig switch it among the five
	/// bases built in Awake.
	/// </summary>
	public GameObject jig;
	/// <summary>
	/// The bait currently tracked on the jig, possibly one found already mounted under a mormyshka
	/// or vertical base; RemoveBait only deactivates it.
	/// </summary>
	public GameObject baitObject;
	public GameObject lineEnd;
	private GameObject balanceJigBase;
	private GameObject mormushkaJigBase;
	private GameObject verticalJigBase;
	private GameObject spoonJigBase;
	private GameObject spinnerJigBase;
	private GameObject balancedHook;
	private GameObject mormushkaHook;
	private GameObject verticalHook;
	private GameObject spoonHook;
	private GameObject spinnerHook;
	private FishingScene scene;
	/// <summary>
	/// Bait freshness from 0 to 1, read from the bait animator's speed in PutDown and written back
	/// to it in PullUp.
	/// </summary>
	private float baitLife;
	private float putDownTime;
	/// <summary>
	/// Live and faded bait colors computed in ModifyCurrentBait; PullUp blends between them by
	/// baitLife.
	/// </summary>
	private Color baitColor;
	private Color deadColor;
#pragma warning restore 649
	private WaitForSeconds changeWait=new WaitForSeconds(0.75f);
	public delegate void JigEvent(int type,int index);
	/// <summary>
	/// Raised with the item type and index whenever Initialize or SetJig equips a jig.
	/// </summary>
	public static JigEvent jigEquip;
	/// <summary>
	/// Each base is loaded, its hook is cached for HookRigidbody and the base is hidden; the
	/// spinner's hook comes from SpinnerMeshController rather than Jig.
	/// </summary>
	public void Awake()
	{
		instance=this;
		balanceJigBase=Instantiate(Resources.Load("Prefabs/Jigs/BalancedBase")) as GameObject;
		balancedHook=balanceJigBase.GetComponent<Jig>().defaultHook;
		balanceJigBase.SetActive(false);
		mormushkaJigBase=Instantiate(Resources.Load("Prefabs/Jigs/MorBalBase")) as GameObject;
		mormushkaHook=mormushkaJigBase.GetComponent<Jig>().defaultHook;
		mormushkaJigBase.SetActive(false);
		verticalJigBase=Instantiate(Resources.Load("Prefabs/Jigs/VerticalBase")) as GameObject;
		verticalHook=verticalJigBase.GetComponent<Jig>().defaultHook;
		verticalJigBase.SetActive(false);
		spoonJigBase=Instantiate(Resources.Load("Prefabs/Jigs/SpoonBase")) as GameObject;
		spoonHook=spoonJigBase.GetComponent<Jig>().defaultHook;
		spoonJigBase.SetActive(false);
		spinnerJigBase=Instantiate(Resources.Load("Prefabs/Jigs/SpinnerBase")) as GameObject;
		spinnerHook=spinnerJigBase.GetComponent<SpinnerMeshController>().hook;
		spinnerJigBase.SetActive(false);
	}
	private void Start()
	{
		// The same handlers are unsubscribed in OnDestroy so the inventory keeps no reference to a
		// destroyed controller.
		UserPlayerConfigure.Instance.UserInventory.onJigEquipped+=SetJig;
		UserPlayerConfigure.Instance.UserInventory.onHookEquipped+=SetHook;
	}
	private void OnDestroy()
	{
		UserPlayerConfigure.Instance.UserInventory.onJigEquipped-=SetJig;
		UserPlayerConfigure.Instance.UserInventory.onHookEquipped-=SetHook;
	}
	/// <summary>
	/// With no equipped jig this returns before lineEnd is stored. Otherwise it activates the base
	/// for the equipped type, applies its mesh and material, reapplies the hook color, raises
	/// jigEquip and hides any bait.
	/// </summary>
	public void Initialize(GameObject lineEnd,FishingScene scene)
	{
		this.scene=scene;
		ItemManager.Item equippedJig=ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedJig);
		if(equippedJig==null)
		{
			return;
		}
		switch(equippedJig.type)
		{
		case ItemManager.JIG_BALANCE:
			jig=balanceJigBase;
			break;
		case ItemManager.JIG_MORMUSHKA:
			jig=mormushkaJigBase;
			break;
		case ItemManager.JIG_VERTICAL:
			jig=verticalJigBase;
			break;
		case ItemManager.JIG_SPOON:
			jig=spoonJigBase;
			break;
		case ItemManager.JIG_SPINNER:
			jig=spinnerJigBase;
			break;
		}
		jig.SetActive(true);
		if(jig==spinnerJigBase)
		{
			SpinnerMeshController spin=jig.GetComponent<SpinnerMeshController>();
			spin.spinnerFlapMesh.mesh=JigData.GetJigMesh(equippedJig.id);
			spin.spinnerMesh.mesh=JigData.GetSpinnerMesh(equippedJig.id);
			Material changeMat=JigData.GetJigMaterial(equippedJig.id);
			spin.spinnerFlapRenderer.sharedMaterial=changeMat;
			spin.spinnerRenderer.sharedMaterial=changeMat;
		}
		else
		{
			jig.GetComponent<MeshFilter>().mesh=JigData.GetJigMesh(equippedJig.id);
			jig.GetComponent<MeshRenderer>().sharedMaterial=JigData.GetJigMaterial(equippedJig.id);
		}
		// The hook is recolored only after jig is chosen, because ModifyCurrentHook reads jig's
		// Jig component.
		ModifyCurrentHook(scene.playerLogic.equippedHookIndex);
		if(jigEquip!=null)
		{
			jigEquip(scene.playerLogic.equippedJigType,scene.playerLogic.equippedJigIndex);
		}
		RemoveBait();
		this.lineEnd=lineEnd;
		// Every base, not only the active one, gets its own offset and rotation under the line end
		// and a joint to the line end's body, so later jig changes only have to toggle which base
		// is active.
		balanceJigBase.transform.parent=lineEnd.transform;
		balanceJigBase.transform.localPosition=new Vector3(-0.01f,-0.14f);
		balanceJigBase.transform.localRotation=Quaternion.Euler(new Vector3(270f,90f,0f));
		balanceJigBase.GetComponent<CharacterJoint>().connectedBody=lineEnd.GetComponent<Rigidbody>();
		mormushkaJigBase.transform.parent=lineEnd.transform;
		mormushkaJigBase.transform.localPosition=new Vector3(-0.01f,-0.15f);
		mormushkaJigBase.transform.localRotation=Quaternion.Euler(new Vector3(270f,90f,0f));
		mormushkaJigBase.GetComponent<CharacterJoint>().connectedBody=lineEnd.GetComponent<Rigidbody>();
		verticalJigBase.transform.parent=lineEnd.transform;
		verticalJigBase.transform.localPosition=new Vector3(0f,-0.68f,0f);
		verticalJigBase.transform.localRotation=Quaternion.Euler(new Vector3(270f,0f,0f));
		verticalJigBase.GetComponent<CharacterJoint>().connectedBody=lineEnd.GetComponent<Rigidbody>();
		spoonJigBase.transform.parent=lineEnd.transform;
		spoonJigBase.transform.localPosition=new Vector3(0f,-0.68f,0f);
		spoonJigBase.transform.localRotation=Quaternion.Euler(new Vector3(270f,270f,0f));
		spoonJigBase.GetComponent<CharacterJoint>().connectedBody=lineEnd.GetComponent<Rigidbody>();
		spinnerJigBase.transform.parent=lineEnd.transform;
		spinnerJigBase.transform.localPosition=new Vector3(0f,-0.46f,0f);
		spinnerJigBase.transform.localRotation=Quaternion.Euler(new Vector3(270f,270f,0f));
		spinnerJigBase.GetComponent<CharacterJoint>().connectedBody=lineEnd.GetComponent<Rigidbody>();
	}
	/// <summary>
	/// Records when the jig went down and freezes its physics; baitLife starts from the bait
	/// animator's speed, or 1 when the bait has no animator.
	/// </summary>
	public void PutDown()
	{
		putDownTime=Time.time;
		if(baitObject)
		{
			Animator anim=baitObject.GetComponent<Animator>();
			if(baitObject && anim)
			{
				baitLife=anim.speed;
			}
			else
			{
				baitLife=1f;
			}
		}
		jig.GetComponent<Jig>().SetKinematic(true);
	}
	/// <summary>
	/// Leaving the scene skips aging. Otherwise bait life drops by time down × 0.002 × the negated
	/// temperature, clamped to 0..1. At −10 degrees, 50 s down removes 50 × 0.002 × 10 = 1.0,
	/// taking a life of 1 to 0; at positive temperatures the term adds life instead, capped at 1.
	/// </summary>
	public void PullUp(bool quitScene)
	{
		if(quitScene)
		{
			return;
		}
		if(baitObject)
		{
			baitLife=Mathf.Clamp01(baitLife-(Time.time-putDownTime)*0.002f*-OnlineGameManager.Instance.Temperature);
			Animator anim=baitObject.GetComponent<Animator>();
			if(anim)
			{
				anim.speed=baitLife;
			}
			Renderer baitRenderer=baitObject.GetComponentInChildren<Renderer>();
			if(baitRenderer)
			{
				Material baitCurrentMat=baitRenderer.material;
				if(baitCurrentMat)
				{
					// A life of 1 gives the live color and 0 the dead color.
					Color changeColor=Color.Lerp(deadColor,baitColor,baitLife);
					baitCurrentMat.color=changeColor;
				}
			}
		}
	}
	public void SetJig(ItemManager.Item item)
	{
		scene.playerLogic.BaitState=999;
		string pickedJig=item.id;
		Mesh jigMesh=JigData.GetJigMesh(pickedJig);
		Material jigMat=JigData.GetJigMaterial(pickedJig);
		if(jigEquip!=null)
		{
			jigEquip(item.type,item.index);
		}
		RemoveBait();
		// After the old bait is hidden, a mormyshka or vertical jig takes the first child under
		// its base's bait parent as baitObject, so later bait calls act on it.
		if(item.type==ItemManager.JIG_MORMUSHKA)
		{
			//Get Bait from Mormyshka
			GameObject baitParent=mormushkaJigBase.GetComponent<Jig>().baitParent;
			if(baitParent.transform.childCount>0)
			{
				baitObject=baitParent.transform.GetChild(0).gameObject;
			}
		}
		else if(item.type==ItemManager.JIG_VERTICAL)
		{
			//Jig bait from Vertical Jig
			GameObject baitParent=verticalJigBase.GetComponent<Jig>().baitParent;
			if(baitParent.transform.childCount>0)
			{
				baitObject=baitParent.transform.GetChild(0).gameObject;
			}
		}
		float changeTime=ItemManager.ItemChangeTime(item.type);
		FishingSceneTimer.ShowTimer(Translate.String("#CHANGING_JIG"),changeTime,EquipmentSprites.GetSprite(item.sprite));
		// Coroutines cannot be started on an inactive object, so the jig is swapped at once, with
		// no wait, in that case.
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(ChangingJig(jigMesh,jigMat,item.type,changeTime));
		}
		else
		{
			ModifyCurrentJig(jigMesh,jigMat,item.type);
		}
	}
	/// <summary>
	/// Hides the bait and shows the hook timer, then recolors the hook after the gear change plus
	/// 0.75 s, or immediately while this object is inactive.
	/// </summary>
	public void SetHook(ItemManager.Item item)
	{
		RemoveBait();
		float changeTime=ItemManager.ItemChangeTime(ItemManager.HOOK);
		FishingSceneTimer.ShowTimer(Translate.String("#CHANGING_HOOK"),changeTime,EquipmentSprites.GetSprite(item.sprite));
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(ChangingHook(item.index,changeTime));
		}
		else
		{
			ModifyCurrentHook(item.index);
		}
	}
	/// <summary>
	/// Ignores null. Otherwise it stores the equipped bait's index, sets BaitState to 1 and uses
	/// one unit of that consumable before the wait starts, then mounts newBait after the gear
	/// change and a further 0.75 s.
	/// </summary>
	private void SetBait(GameObject newBait)
	{
		if(newBait==null)
		{
			return;
		}
		ItemManager.Item item=ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedBait);
		scene.playerLogic.EquippedBait=item.index;
		scene.playerLogic.BaitState=1;
		UserPlayerConfigure.Instance.UserInventory.UseConsumable(item.id);
		float changeTime=ItemManager.ItemChangeTime(ItemManager.BAIT);
		FishingSceneTimer.ShowTimer(Translate.String("#CHANGING_BAIT"),changeTime,EquipmentSprites.GetSprite(item.sprite));
		StartCoroutine(ChangingBait(newBait,changeTime));
	}
	private IEnumerator ChangingBait(GameObject newBait,float timeToChange)
	{
		// Each changer waits for the scene's gear-change coroutine to finish before it applies the
		// change.
		yield return StartCoroutine(scene.GearChangeCoroutine(timeToChange));
		yield return changeWait;
		ModifyCurrentBait(newBait);
	}
	private IEnumerator ChangingJig(Mesh newMesh,Material newMat, int type,float timeToChange)
	{
		yield return StartCoroutine(scene.GearChangeCoroutine(timeToChange));
		ModifyCurrentJig(newMesh,newMat,type);
	}
	private IEnumerator ChangingHook(int hookIndex,float changeTime)
	{
		yield return StartCoroutine(scene.GearChangeCoroutine(changeTime));
		yield return changeWait;
		ModifyCurrentHook(hookIndex);
	}
	/// <summary>
	/// Mounts newBait at the origin of the current jig's bait parent. When no bait is tracked,
	/// newBait becomes baitObject directly and nothing is destroyed; otherwise the old object is
	/// destroyed once the new one is placed.
	/// </summary>
	public void ModifyCurrentBait(GameObject newBait)
	{
		if(newBait==null)
		{
			return;
		}
		bool hasBait=true;
		if(!baitObject)
		{
			hasBait=false;
			baitObject=newBait;
		}
		if(!baitObject.activeSelf)
		{
			baitObject.SetActive(true);
		}
		SkinnedMeshRenderer rend=newBait.GetComponentInChildren<SkinnedMeshRenderer>();
		if(rend)
		{
			baitColor=rend.material.color;
		}
		else
		{
			baitColor=Color.white;
		}
		// The dead color brightens each channel by 2c²: a channel of 0.4 becomes 0.4 + 0.32 =
		// 0.72, and 0.6 becomes 1.32, clamped to 1. White stays white.
		if(baitColor==Color.white)
		{
			deadColor=baitColor;
		}
		else
		{
			deadColor.r=Mathf.Clamp01(baitColor.r+2f*Mathf.Pow(baitColor.r,2f));
			deadColor.g=Mathf.Clamp01(baitColor.g+2f*Mathf.Pow(baitColor.g,2f));
			deadColor.b=Mathf.Clamp01(baitColor.b+2f*Mathf.Pow(baitColor.b,2f));
		}
		newBait.transform.parent=jig.GetComponent<Jig>().baitParent.transform;
		newBait.transform.localPosition=Vector3.zero;
		newBait.transform.localRotation=Quaternion.identity;
		if(hasBait)
		{
			Destroy(baitObject);
		}
		baitObject=newBait;
	}
	/// <summary>
	/// Does nothing until some jig is set. It hides the current base and chooses the new one from
	/// the inventory's equipped jig type. It then reparents and shows that base, zeroes its joint's
	/// connected anchor, applies the mesh and material, and hides the bait. Every type except
	/// mormyshka also refreshes the hook.
	/// </summary>
	public void ModifyCurrentJig(Mesh newMesh,Material newMat, int type)
	{
		if(!jig)
		{
			return;
		}
		jig.SetActive(false);
		switch(ItemManager.Instance.GetItemType(UserPlayerConfigure.Instance.UserInventory.EquippedJig))
		{
		case ItemManager.JIG_MORMUSHKA:
			jig=mormushkaJigBase;
			break;
		case ItemManager.JIG_BALANCE:
			jig=balanceJigBase;
			ModifyCurrentHook(scene.playerLogic.equippedHookIndex);
			break;
		case ItemManager.JIG_VERTICAL:
			jig=verticalJigBase;
			ModifyCurrentHook(scene.playerLogic.equippedHookIndex);
			break;
		case ItemManager.JIG_SPOON:
			jig=spoonJigBase;
			ModifyCurrentHook(scene.playerLogic.equippedHookIndex);
			break;
		case ItemManager.JIG_SPINNER:
			jig=spinnerJigBase;
			ModifyCurrentHook(scene.playerLogic.equippedHookIndex);
			break;
		}
		jig.transform.parent=lineEnd.transform;
		jig.SetActive(true);
		jig.GetComponent<CharacterJoint>().connectedAnchor=Vector3.zero;
		// A spinner has two meshes: the passed mesh goes on the flap and the body mesh is loaded
		// by key, and both share one material.
		if(jig==spinnerJigBase)
		{
			SpinnerMeshController spin=jig.GetComponent<SpinnerMeshController>();
			spin.spinnerFlapMesh.mesh=newMesh;
			spin.spinnerMesh.mesh=JigData.GetSpinnerMesh(UserPlayerConfigure.Instance.UserInventory.EquippedJig);
			spin.spinnerFlapRenderer.sharedMaterial=newMat;
			spin.spinnerRenderer.sharedMaterial=newMat;
		}
		else
		{
			jig.GetComponent<MeshFilter>().mesh=newMesh;
			jig.GetComponent<MeshRenderer>().sharedMaterial=newMat;
		}
		RemoveBait();
	}
	/// <summary>
	/// Acts only when playerLogic reports a balanced, vertical or spoon jig. Index 1 turns the
	/// default hook's renderer on and leaves the colored hook hidden. Any other index loads that
	/// hook's prefab and copies its mesh and material onto colorHook, hiding the default. An empty
	/// path returns with colorHook already hidden.
	/// </summary>
	private void ModifyCurrentHook(int hookIndex)
	{
		//Changes the color of the current hook used on Balanced, Vertical and Spoon Jigs
		if(scene.playerLogic.equippedJigType==ItemManager.JIG_BALANCE
			|| scene.playerLogic.equippedJigType==ItemManager.JIG_VERTICAL
			|| scene.playerLogic.equippedJigType==ItemManager.JIG_SPOON)
		{
			jig.GetComponent<Jig>().colorHook.SetActive(false);
		}
		else
		{
			return;
		}
		GameObject defHook=jig.GetComponent<Jig>().defaultHook;
		if(hookIndex==1)
		{
			defHook.GetComponent<Renderer>().enabled=true;
		}
		else
		{
			string currentHook=ItemManager.Instance.GetItemPath(ItemManager.HOOK,hookIndex);
			if(string.IsNullOrEmpty(currentHook))
			{
				return;
			}
			GameObject changeHook=(GameObject)Resources.Load(currentHook);
			defHook.GetComponent<Renderer>().enabled=false;
			GameObject colorHook=jig.GetComponent<Jig>().colorHook;
			colorHook.GetComponent<MeshFilter>().sharedMesh=changeHook.GetComponent<MeshFilter>().sharedMesh;
			colorHook.GetComponent<MeshRenderer>().sharedMaterial=changeHook.GetComponent<MeshRenderer>().sharedMaterial;
			colorHook.SetActive(true);
		}
	}
	/// <summary>
	/// Indices of zero or below, including the default −1, are ignored; GetNewBait returns null for
	/// bait the player does not own, and SetBait ignores that.
	/// </summary>
	public void SetNewBait(int baitIndex=-1)
	{
		if(baitIndex<=0)
		{
			return;
		}
		SetBait(JigData.GetNewBait(baitIndex));
	}
	/// <summary>
	/// Mounts a fresh instance of the bait index stored on playerLogic, using another unit of it
	/// through SetBait.
	/// </summary>
	public void RefreshBait()
	{
		SetBait(JigData.GetNewBait(scene.playerLogic.EquippedBait));
	}
	/// <summary>
	/// With no tracked bait it first takes the bait already mounted on a mormyshka or vertical
	/// base, so that bait gets hidden too. The tracked bait is deactivated, not destroyed, and
	/// baitObject still points at it.
	/// </summary>
	public void RemoveBait()
	{
		if(baitObject==null)
		{
			ItemManager.Item equippedJig=ItemManager.Instance.GetItem(UserPlayerConfigure.Instance.UserInventory.EquippedJig);
			if(equippedJig.type==ItemManager.JIG_MORMUSHKA)
			{
				//Get Bait from Mormyshka
				GameObject baitParent=mormushkaJigBase.GetComponent<Jig>().baitParent;
				if(baitParent.transform.childCount>0)
				{
					baitObject=baitParent.transform.GetChild(0).gameObject;
				}
			}
			else if(equippedJig.type==ItemManager.JIG_VERTICAL)
			{
				//Jig bait from Vertical Jig
				GameObject baitParent=verticalJigBase.GetComponent<Jig>().baitParent;
				if(baitParent.transform.childCount>0)
				{
					baitObject=baitParent.transform.GetChild(0).gameObject;
				}
			}
		}
		if(baitObject!=null)
		{
			baitObject.SetActive(false);
		}
	}
	/// <summary>
	/// On about half of the calls, by Random.value, BaitState rises by one.
	/// </summary>
	public void GotFish() //Used in animations
	{
		if(Random.value<0.5f)
		{
			scene.playerLogic.BaitState+=1;
		}
	}
	public void RemoveFish() //Used in animations
	{
		jig.gameObject.SetActive(true);
	}
	/// <summary>
	/// These toggle the whole active base object, not only a renderer.
	/// </summary>
	public void EnableRenderer()
	{
		jig.SetActive(true);
	}
	public void DisableRenderer()
	{
		jig.SetActive(false);
	}
	/// <summary>
	/// Returns the Rigidbody on the cached hook for the type playerLogic reports, or the line end's
	/// body for any other type.
	/// </summary>
	public Rigidbody HookRigidbody
	{
		get
		{
			switch(scene.playerLogic.equippedJigType)
			{
			case ItemManager.JIG_BALANCE:
				return balancedHook.GetComponent<Rigidbody>();
			case ItemManager.JIG_MORMUSHKA:
				return mormushkaHook.GetComponent<Rigidbody>();
			case ItemManager.JIG_VERTICAL:
				return verticalHook.GetComponent<Rigidbody>();
			case ItemManager.JIG_SPOON:
				return spoonHook.GetComponent<Rigidbody>();
			case ItemManager.JIG_SPINNER:
				return spinnerHook.GetComponent<Rigidbody>();
			default:
				return lineEnd.GetComponent<Rigidbody>();
			}
		}
	}
	public static JigController Instance
	{
		get {return instance;}
	}
}
