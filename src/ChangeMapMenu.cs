/*
 * Closes the escape menu, then asks the game server to load the map selected in the list.
 */
using UnityEngine;
using ConcGame;

public class ChangeMapMenu : MonoBehaviour {

	public UIMapList mapList;
	public GameServer server;

	public void OnClickChangeMap()
	{
        // Close the esc menu
		GameEventManager.actionCloseESCMenu();
        server.ChangeMap(mapList.selectedItem.mapFile);
	}
}
