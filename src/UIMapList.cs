using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One row a map, made from a hidden template row each time the list is shown.
/// </summary>
public class UIMapList : MonoBehaviour
{
    public GameObject template;
    public MapManager mapManager;

    // No map selected means an empty mapFile.
    public MapInformation selectedItem = new MapInformation();

    private List<GameObject> rows = new List<GameObject>();

    void OnEnable()
    {
        foreach (GameObject row in rows)
            Destroy(row);
        rows.Clear();

        for (int i = 0; i < mapManager.maps.Count; i++)
        {
            GameObject row = Instantiate(template);
            row.transform.SetParent(template.transform.parent);
            row.SetActive(true);
            row.GetComponent<IMapUI>().Setup(mapManager.maps[i], mapManager, i);
            rows.Add(row);
        }
    }

    public void SelectListItem(MapInformation mi)
    {
        selectedItem = mi;
        for (int i = 0; i < rows.Count; i++)
            rows[i].GetComponent<IMapUI>().Highlight(mapManager.maps[i] == mi);
    }
}
