/*
 * Describes a fishing map by id, display name, maximum depth and the species it holds, and prints
 * as "id:name".
 */
using UnityEngine;

public struct MapInformation {
	public string mapId;
	public string mapName;
	public int maxDepth;
	public int[] fishList;

	public MapInformation (string mapId, int maxDepth, string mapName, int[] fishList) {
		this.mapId = mapId;
		this.fishList = fishList;
		this.maxDepth = maxDepth;
		this.mapName = mapName;
	}

	public override string ToString(){
		return mapId + ":" + mapName;
	}
}
