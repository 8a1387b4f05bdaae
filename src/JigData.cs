/*
 * Builds Resources paths from item data held by ItemManager and loads or instantiates the matching
 * jig meshes, materials and bait prefabs. Mesh and material paths join a per-type folder and file
 * prefix with the item's index, and materials add a _TEX suffix. A bait prefab path is its item
 * path followed by a state number, and GetNewBait always loads state 1 after checking the player's
 * inventory.
 */
using UnityEngine;

public static class JigData
{
    public const int BAIT_FLY_LARVAE=0;
    public const int BAIT_FLY_LARVAE_BLUE=1;
    public const int BAIT_FLY_LARVAE_YELLOW=2;
    public static GameObject RefreshBait(int baitType)
	{
		return GetNewBait(baitType);
	}
    public static GameObject GetBait(int baitType,int baitState)
    {
		string prefabPath=ItemManager.Instance.GetItemPath(ItemManager.BAIT,baitType);
		if(string.IsNullOrEmpty(prefabPath))
		{
			return null;
		}
        // The state number is appended as text, so a path P with state 2 loads P2.
        return Object.Instantiate(Resources.Load(prefabPath+baitState)) as GameObject;
    }
    public static GameObject GetJig(string key)
    {
        string path=ItemManager.Instance.GetItem(key).prefabPath;
        GameObject item=Object.Instantiate(Resources.Load(path)) as GameObject;
        return item;
    }
    public static GameObject GetJig(int type,int jigIndex)
    {
        // Indices of zero or below fall back to the first item of the type.
        if (jigIndex<=0)
            jigIndex=1;
        string path=ItemManager.Instance.GetItemPath(type,jigIndex);
        GameObject item=Object.Instantiate(Resources.Load(path)) as GameObject;
        return item;
    }
    public static Mesh GetJigMesh(string key)
    {
        Mesh mesh=null;
        string path="Jigs/";
		ItemManager.Item item=ItemManager.Instance.GetItem(key);
        // A balanced jig with index 3 yields Jigs/Balanced/balanced3; a type outside these five
        // leaves the path as Jigs/ alone.
        switch(item.type)
        {
        case ItemManager.JIG_BALANCE:
            path+="Balanced/balanced"+item.index;
            break;
        case ItemManager.JIG_MORMUSHKA:
            path+="MormyshkaBalanced/MorBal"+item.index;
            break;
        case ItemManager.JIG_VERTICAL:
            path+="Vertical/Vertical"+item.index;
            break;
        case ItemManager.JIG_SPOON:
            path+="Spoons/Spoon"+item.index;
            break;
        case ItemManager.JIG_SPINNER:
            // Spinners have two meshes: this _1 file goes on the flap, and GetSpinnerMesh loads
            // the _2 body.
            path+="Spinners/Spinner"+item.index+"_1";
            break;
        }
        mesh=(Mesh)Resources.Load(path,typeof(Mesh));
        return mesh;
    }
    public static Material GetJigMaterial(string key)
    {
        Material mat=null;
        string path="Jigs/";
		ItemManager.Item item=ItemManager.Instance.GetItem(key);
        switch(item.type)
        {
        case ItemManager.JIG_BALANCE:
            path+="Balanced/Materials/balanced"+item.index;
            break;
        case ItemManager.JIG_MORMUSHKA:
            path+="MormyshkaBalanced/Materials/MorBal"+item.index;
            break;
        case ItemManager.JIG_VERTICAL:
            path+="Vertical/Materials/Vertical"+item.index;
            break;
        case ItemManager.JIG_SPOON:
            path+="Spoons/Materials/Spoon"+item.index;
            break;
        case ItemManager.JIG_SPINNER:
            path+="Spinners/Materials/Spinner"+item.index;
            break;
        }
        // A spoon with index 2 loads Jigs/Spoons/Materials/Spoon2_TEX.
        mat=Resources.Load(path+"_TEX") as Material;
        return mat;
    }
    public static Mesh GetSpinnerMesh(string key)
    {
        string path="Jigs/";
		ItemManager.Item item=ItemManager.Instance.GetItem(key);
		return (Mesh)Resources.Load(path+"Spinners/Spinner"+item.index+"_2",typeof(Mesh));
    }
    public static GameObject GetNewBait(int baitIndex)
    {
		// Negative indices return null, while index 0 still goes on to the inventory check.
		if(baitIndex<0)
		{
			return null;
		}
		PlayerInventory inventory=UserPlayerConfigure.Instance.UserInventory;
		ItemManager manager=ItemManager.Instance;
		string baitKey=manager.GetItemID(ItemManager.BAIT,baitIndex);
		// Bait the player does not own returns null, which SetBait treats as nothing to mount.
		if(!inventory.Contains(baitKey))
		{
			return null;
		}
		string path=manager.GetItemPath(ItemManager.BAIT,baitIndex);
		// The appended 1 selects the first state variant of the bait prefab.
		return Object.Instantiate(Resources.Load(path+1)as GameObject);
    }
}
