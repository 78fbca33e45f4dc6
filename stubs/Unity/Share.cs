// Stand-in for the NativeShare plug-in (the phone's share sheet). Written for this project from
// the call the game makes; it prints what would be shared.
using UnityEngine;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Debug.Log("[Share] " + subject + " | " + body + " | " + url + " | " + filePath + " (" + mimeType + ")");
    }
}
