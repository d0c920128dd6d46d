/*
 * Holds a list of MapData plus a front string, and Release tears it down by clearing
 * MapData.current, emptying front, clearing every node's sprite list and removing each map.
 */
using System.Collections.Generic;

[System.Serializable]
public class MapDataInfo {

	public string front = string.Empty; // 조건식
	public List<MapData> mapDataList = new List<MapData>();  // 맵 데이터

	public MapDataInfo() {

	}

	public void Release() {

		MapData.current = null;  // 15.03.25
		this.front = string.Empty;

		MapData mapData = null;
		NodeData nodeData = null;

		// Walking the list backwards lets RemoveAt(i) drop the current map without shifting
		// entries that are still to be visited.
		for (int i = this.mapDataList.Count - 1; i >= 0; --i) {
			mapData = this.mapDataList[i];

			int rows = mapData.nodeDatas.GetLength(0);
			int columns = mapData.nodeDatas.GetLength(1);

			for (int x = 0; x < rows; ++x) {
				for (int y = 0; y < columns; ++y) {
					nodeData = mapData.nodeDatas[x, y];
					nodeData.spriteDataList.Clear();
				}
			}
			this.mapDataList.RemoveAt(i);
		}

	}
}
