/*
 * A list row for one replay file: it shows the file name, selects the file in the replay list on
 * click, and Highlight switches its normal colour between a dim tint and black.
 */
using UnityEngine;
using ConcGame;
using UnityEngine.UI;

public class ReplayUI : MonoBehaviour
{
    public UIReplayList list;
    public Button button;
    public Text mapName;

    public void Setup(string file)
    {
        mapName.text = file;
        button.onClick.AddListener(delegate () { list.SelectListItem(file); });
    }

    public void Highlight(bool on)
    {
        ColorBlock cb = button.colors;
        cb.normalColor = on ? new Color(75f / 255f, 75f / 255f, 55f / 255f) : Color.black;
        button.colors = cb;
    }
}
