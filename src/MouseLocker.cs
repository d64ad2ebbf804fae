using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named locks on mouse look; while any is held the cursor is free.
/// </summary>
public static class MouseLocker
{
    private static HashSet<string> locks = new HashSet<string>();

    public static bool isLocked
    {
        get { return locks.Count > 0; }
    }

    public static void AddLock(string name)
    {
        locks.Add(name);
        Cursor.lockState = CursorLockMode.None;
    }

    public static void RemoveLock(string name)
    {
        locks.Remove(name);
    }
}
