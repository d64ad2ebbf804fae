/// <summary>
/// Contract for a map entry that is filled from map data and can be highlighted.
/// </summary>
public interface IMapUI
{
    void Setup(MapInformation mi, MapManager mapManager, int mapIndex);
    void Highlight(bool on);
}
