// Stand-in for the NativeShare plug-in (global class NativeShare): there is no share sheet, so
// Share records what would have been shared (Shared) and prints it. On the device the share sheet
// covers the game and the app comes back when it closes; so Share pauses the app and resumes it
// (OnApplicationPause true, then false, through the engine), as a shown ad does.
using System.Collections.Generic;
using UnityEngine;

public class NativeShare
{
    /// One Share call: its files (path and mime type, null when not given).
    public class Item
    {
        public readonly List<KeyValuePair<string, string>> Files = new List<KeyValuePair<string, string>>();
    }

    /// Everything shared so far, oldest first.
    public static readonly List<Item> Shared = new List<Item>();

    readonly Item item = new Item();

    public NativeShare AddFile(string filePath, string mime = null)
    {
        if (!string.IsNullOrEmpty(filePath)) item.Files.Add(new KeyValuePair<string, string>(filePath, mime));
        return this;
    }

    public void Share()
    {
        Shared.Add(item);
        var files = item.Files.ConvertAll(f => System.IO.Path.GetFileName(f.Key));
        Debug.Log("[Share] " + (files.Count > 0 ? "files: " + string.Join(", ", files) : "nothing"));
        StandIn.SetAppPaused(true);
        StandIn.SetAppPaused(false);
    }
}
