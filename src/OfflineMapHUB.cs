/*
 * Keeps the current jump number in memory, starting at 1, with no syncing.
 */
using UnityEngine;

public class OfflineMapHUB : IMapHUB
{
    int currentJump = 1;
   
    public void SetCurrentJump (int jump)
    {
        currentJump = jump;
    }

    public int GetCurrentJump()
    {
        return currentJump;
    }
}
