/// <summary>
/// Contract for reading and setting the number of the current jump.
/// </summary>
public interface IMapHUB
{
    int GetCurrentJump();
    void SetCurrentJump(int jump);
}
