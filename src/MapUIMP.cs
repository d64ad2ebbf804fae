/*
 * A list row for one map in the multiplayer map list: clicking it selects that map in the list,
 * and Highlight switches the button's normal colour between a dim tint and black.
 */
using UnityEngine;
using ConcGame;
using UnityEngine.UI;

public class MapUIMP : MonoBehaviour, IMapUI
{
    public UIMapList mapList;
    public Button button;
    public Text mapName;

    public void Setup(MapInformation mi, MapManager mapManager, int mapIndex)
    {
        mapName.text = mi.mapName;

        button.onClick.AddListener(delegate () { mapList.SelectListItem(mi); });
    }
    
    public void Highlight(bool on)
    {
        ColorBlock cb = button.colors;
        cb.normalColor = on ? new Color(75f / 255f, 75f / 255f, 55f / 255f) : Color.black;
        button.colors = cb;
    }
}
