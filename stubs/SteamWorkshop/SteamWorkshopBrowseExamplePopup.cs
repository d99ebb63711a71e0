// Stand-in for the Steam Workshop integration package's example browse popup: there is no Steam
// client or workshop service here, so StartBrowse only says so on the text screen.
using UnityEngine;

public class SteamWorkshopBrowseExamplePopup : MonoBehaviour
{
    /// <summary>Would open the workshop browser (and sign-in); here it prints one line and does nothing else.</summary>
    public void StartBrowse()
    {
        Debug.Log("Steam Workshop browser is not available here.");
    }
}
