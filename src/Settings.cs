/*
 * Backs the graphics options UI with PlayerPrefs, storing each dropdown index plus one. Start
 * loads the controls, the body-pile toggle and each dropdown, then saves immediately so every key
 * exists. ChangeOverall copies the overall choice into each dropdown but does not save on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class Settings : MonoBehaviour {

    public Dropdown Overall;

    public Dropdown TerrainQ;
    public Dropdown Post;
    public Dropdown Shad;

    public Dropdown CharacterDetail;
    public Dropdown CharacterAnimation;

    public Toggle BodyPiles;

	// Use this for initialization
	void Start () {

        // Any stored value other than 1, including a missing key, leaves the toggle off.
        if(PlayerPrefs.GetInt("infpiles", 0) == 1)
        {
            BodyPiles.isOn = true;
        }
        else
        {
            BodyPiles.isOn = false;
        }

        CustomControl.LoadControls();

        // The default is the current index plus one, so an unset key keeps the dropdown where it
        // was after the minus one below.
        int t = PlayerPrefs.GetInt("TQ", TerrainQ.value + 1);
        int p = PlayerPrefs.GetInt("Post", Post.value + 1);
        int sh = PlayerPrefs.GetInt("Shad", Shad.value + 1);
        int ch = PlayerPrefs.GetInt("CD", CharacterDetail.value + 1);
        int chh = PlayerPrefs.GetInt("CA", CharacterAnimation.value + 1);

        TerrainQ.value = t - 1;
        Post.value = p - 1;
        Shad.value = sh - 1;
        CharacterDetail.value = ch - 1;
        CharacterAnimation.value = chh - 1;

        // Writes back straight away, so keys missing on first launch get their current values.
        SaveSettings();

    }

    public void SaveSettings()
    {
        PlayerPrefs.SetInt("TQ", TerrainQ.value + 1);
        PlayerPrefs.SetInt("Post", Post.value + 1);
        PlayerPrefs.SetInt("Shad", Shad.value + 1);
        PlayerPrefs.SetInt("CD", CharacterDetail.value + 1);
        PlayerPrefs.SetInt("CA", CharacterAnimation.value + 1);
    }

    public void ChangeOverall()
    {

        TerrainQ.value = Overall.value;
        Post.value = Overall.value;
        CharacterDetail.value = Overall.value;
        CharacterAnimation.value = Overall.value;
        Shad.value = Overall.value;

    }

    public void ToggleBodyPiles()
    {
        if(BodyPiles.isOn)
        {
            PlayerPrefs.SetInt("infpiles", 1);
        }
        else
        {
            PlayerPrefs.SetInt("infpiles", 0);
        }
    }

}
