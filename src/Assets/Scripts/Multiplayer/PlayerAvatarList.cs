using System.Collections.Generic;
using UnityEngine;

public static class PlayerAvatarList
{
    // avatar id -> address of the avatar image saved on this device (read back through WWW)
    public static Dictionary<string, string> mIconPaths = new Dictionary<string, string>();

    public static void OnImageDownloadComplete(Texture2D texture, string playerID, string cachedLocalPath)
    {
        if (string.IsNullOrEmpty(playerID) || string.IsNullOrEmpty(cachedLocalPath))
            return;

        mIconPaths[playerID] = "file://" + cachedLocalPath;
    }
}
