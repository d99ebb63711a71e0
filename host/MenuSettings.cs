// The main menu's settings panel: the graphics dropdowns and the body-pile toggle, the key-binding
// widgets, the volume and mouse sliders with the menu's music and listener limiter, and the
// translated texts with the language list. Only the objects and references the scripts look up.
using UnityEngine;
using UnityEngine.UI;
using StandIn;

public static partial class Scenes
{
    static readonly string[] Qualities = { "Very Low", "Low", "Medium", "High", "Ultra" };
    static readonly string[] QualitiesZh = { "极低", "低", "中", "高", "极高" };
    // CustomControl's bindings in ControlId order.
    static readonly string[] Bindings =
    {
        "MoveForward", "MoveBackWard", "MoveRight", "MoveLeft", "MoveUp", "MoveDown", "Possess",
        "Attack", "Block", "ToggleTime", "StartBattle", "Sprint", "AutoCin", "GodP",
    };

    static partial void AddSettings(BattleMenu menu, Transform canvas)
    {
        Transform panel = Object("SettingsPanel", Vector3.zero, canvas).transform;
        Translated("SettingsTitle", panel, "Settings", "设置");

        // Each quality dropdown saves on change; Overall copies its value to the five.
        var settings = Object("Settings", Vector3.zero, panel).AddComponent<Settings>();
        settings.Overall = Quality("Overall", panel, "Overall Quality", "整体质量");
        settings.TerrainQ = Quality("TerrainQ", panel, "Terrain Quality", "地形质量");
        settings.Post = Quality("Post", panel, "Post Processing", "后期处理");
        settings.Shad = Quality("Shad", panel, "Shadows", "阴影");
        settings.CharacterDetail = Quality("CharacterDetail", panel, "Character Detail", "人物细节");
        settings.CharacterAnimation = Quality("CharacterAnimation", panel, "Character Animation", "人物动画");
        Device.Wire(settings.Overall, settings.ChangeOverall);
        foreach (Dropdown d in new[] { settings.TerrainQ, settings.Post, settings.Shad, settings.CharacterDetail, settings.CharacterAnimation })
            Device.Wire(d, settings.SaveSettings);
        settings.BodyPiles = Control<Toggle>("BodyPiles", panel);
        Translated("BodyPilesLabel", settings.BodyPiles.transform, "Infinite Body Piles", "无限尸体堆积");
        Device.Wire(settings.BodyPiles, settings.ToggleBodyPiles);

        // A widget per binding; its button calls SetControl, the next key pressed is saved.
        for (int i = 0; i < Bindings.Length; i++)
        {
            var key = Object("Key" + Bindings[i], Vector3.zero, panel).AddComponent<CustomControl>();
            key.ControlId = i;
            key.Control = Bindings[i];
            key.KeyLabel = Label(Bindings[i] + "Key", "", true, key.transform);
        }

        // The menu's music and the limiter on its listener follow the volume sliders.
        var music = Looping(Object("MenuMusic", Vector3.zero), Tone("MenuTheme", 90, 0.5f));
        var limiter = Device.Find("MENUCAM1n3").AddComponent<AudioLimit>();
        limiter.music = music;
        var audio = Object("AudioSettings", Vector3.zero, panel).AddComponent<CustomControl>();
        audio.VolumeFx = SettingSlider("VolumeFx", panel, 0, 1, 1, "Effects Volume", "音效音量");
        audio.VAmount = Label("VAmount", "", true, audio.VolumeFx.transform);
        audio.VolumeMusic = SettingSlider("VolumeMusic", panel, 0, 1, 0.7f, "Music Volume", "音乐音量");
        audio.VAmount2 = Label("VAmount2", "", true, audio.VolumeMusic.transform);
        audio.Music = music;
        audio.limiter = limiter;
        Device.Wire(audio.VolumeFx, audio.SetFxVolume);
        Device.Wire(audio.VolumeMusic, audio.SetMusVolume);
        var mouse = Object("MouseSettings", Vector3.zero, panel).AddComponent<CustomControl>();
        mouse.Mslider = SettingSlider("Mslider", panel, 0.1f, 5, 1, "Mouse Sensitivity", "鼠标灵敏度");
        mouse.AmountText = Label("AmountText", "1", true, mouse.Mslider.transform);
        mouse.Mslider2 = SettingSlider("Mslider2", panel, 0, 9.9f, 2.5f, "Mouse Smoothing", "鼠标平滑");
        mouse.AmountText2 = Label("AmountText2", "2.5", true, mouse.Mslider2.transform);
        Device.Wire(mouse.Mslider, mouse.SetMouse);
        Device.Wire(mouse.Mslider2, mouse.SetMouseSmooth);

        // The language list; every Languages above translates its own text or dropdown.
        var languages = Object("Languages", Vector3.zero, panel).AddComponent<Languages>();
        languages.LanguageList = Dropdown("LanguageList", panel, "English", "中文");
        Translated("LanguageLabel", languages.LanguageList.transform, "Language", "语言");
        Device.Wire(languages.LanguageList, languages.ChangeLanguage);
    }

    // A text with its English and Chinese wording.
    static void Translated(string name, Transform parent, string english, string chinese)
        => Label(name, english, true, parent).gameObject.AddComponent<Languages>().AllLanguages = new[] { english, chinese };

    // A quality dropdown at "High" (index 3, saved as 4, GraphicsSettings' default), its options
    // and caption translated.
    static Dropdown Quality(string name, Transform parent, string english, string chinese)
    {
        Dropdown d = Dropdown(name, parent, Qualities);
        d.value = 3;
        d.gameObject.AddComponent<Languages>().AllDropDowns = new[]
        {
            new Languages.mdropdown { DropList = Qualities }, new Languages.mdropdown { DropList = QualitiesZh },
        };
        Translated(name + "Label", d.transform, english, chinese);
        return d;
    }

    static Slider SettingSlider(string name, Transform parent, float min, float max, float value, string english, string chinese)
    {
        var s = Control<Slider>(name, parent);
        s.minValue = min;
        s.maxValue = max;
        s.value = value;
        Translated(name + "Label", s.transform, english, chinese);
        return s;
    }
}
