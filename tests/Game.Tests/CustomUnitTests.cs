/*
 * Drives the main menu's custom unit editor through Device commands. After each step it checks the
 * editor fields, UnitCustomize.CustomUnits, the comma-separated PlayerPrefs entries and the battle
 * menu's dropdowns. Every unit is stored through Save, which sets the base character, then the
 * name and fields, waits a frame and calls SaveCharacter. Engine.Reset followed by Scenes.Register
 * and Menu is the restart sequence; afterwards units exist only as far as the stored data brings
 * them back. The last test checks the per-frame clamping of the editor fields.
 */
using System.Globalization;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The custom unit editor in the main menu, its saved units, the battle menu's "Custom"
// category and the stats a battle applies.
public class CustomUnitTests : GameTest
{
    /// <summary>
    /// Returns the raw text of the named InputField, so numbers are compared in their displayed
    /// form, such as "300" rather than 300.
    /// </summary>
    static string Text(string field) => Device.Find(field).GetComponent<InputField>().text;

    /// <summary>Fills the editor as a player would: base character, then name and fields; saves.</summary>
    static void Save(int character, string name, params string[] fields)
    {
        Device.Execute("set CharacterView " + character);
        Device.Execute("set UnitName " + name);
        // Each field string is a field name and a value, such as "Health 150", sent as a set
        // command.
        foreach (string field in fields) Device.Execute("set " + field);
        // One frame runs before SaveCharacter, so the editor's per-frame work, which the clamping
        // test shows rewriting fields, has already seen the new values.
        Engine.Run(1);
        Device.Execute("call UnitCustomize SaveCharacter");
    }

    [Fact]
    public void ASavedUnitComesBackAfterARestartAndFightsWithItsStats()
    {
        Menu();
        Save(0, "Gunner", "Health 150", "Damage 30", "Accuracy 75", "BlockChance 25", "IsRanged 1", "ProjectileView 1", "AttackRange 80");

        // The game starts again on the same data folder.
        Engine.Reset();
        Scenes.Register();
        BattleMenu menu = Menu();
        Assert.True(Printed("Custom units loaded: 1"));
        UnitCustomize.CustomUnit unit = UnitCustomize.CustomUnits.Single();
        // Only stats stored on CustomUnit are compared here; accuracy and block chance are stored
        // as fractions and are checked on the company below.
        Assert.Equal(("Gunner", 0, 150, 30, 1, "bullet", 80f), (unit.Name, unit.LibraryId, unit.Hp, unit.Damage, unit.ProjId, unit.Projectile, unit.AttackRange));
        // CustomView lists "None" ahead of the saved units, so index 1 is the first unit; the
        // later "set CustomView 1" and "2" steps rely on this.
        Assert.Equal(new[] { "None", "Gunner" }, Options("CustomView"));
        // Custom is appended as the last category; with the built-in ones it sits at index 3,
        // which the next step selects.
        Assert.Equal("Custom", Options("Category1").Last());

        Device.Execute("set Category1 3");
        Assert.Equal(new[] { "Gunner" }, Options("Unit1"));
        Device.Execute("set Amount1 20");
        Device.Execute("set Category2 1");
        Device.Execute("set Amount2 20");
        CompanyAI[] companies = StartAndSpawn();
        Assert.True(menu.bl[0].Custom);
        CompanyAI gunners = companies[0];
        Assert.Equal((150, 30, true, "bullet", 80f), (gunners.UnitHealth, gunners.UnitDamage, gunners.Ranged, gunners.ProjectileTag, gunners.UnitAttackRange));
        // Accuracy is stored inverted: 75 entered becomes 1 - 0.75 = 0.25, while BlockChance 25
        // becomes 25 / 100 = 0.25 directly.
        Assert.Equal(0.25f, gunners.Accuracy, 3);
        Assert.Equal(0.25f, gunners.BlockChance, 3);
        Assert.All(gunners.Units, soldier => Assert.Equal(150, soldier.HP));

        Device.Execute("key K");
        // The "bullet" tag chosen through ProjectileView decides which MassProjectile pool fires,
        // so shots must appear there and the "Arrows" pool must stay empty.
        var bullets = GameObject.FindGameObjectWithTag("bullet").GetComponent<MassProjectile>();
        RunUntil(() => bullets.AllProjectiles.Count > 0, 1500);
        MassProjectile.MyProjectile shot = bullets.AllProjectiles[0];
        Assert.Equal((30, gunners), (shot.Damage, shot.ai));
        Assert.Empty(GameObject.FindGameObjectWithTag("Arrows").GetComponent<MassProjectile>().AllProjectiles);
    }

    [Fact]
    public void SavingUnderAUnitsNameReplacesItAndDeletingTheLastDropsTheCategory()
    {
        BattleMenu menu = Menu();
        // The editor opens on the default character (the archer) with its stats.
        Assert.Equal(("25", "60"), (Text("Damage"), Text("AttackRange")));
        Save(0, "Knight", "Health 300", "BlockChance 40");
        Save(1, "Ranger", "Accuracy 80");
        // Each save appends one comma-terminated entry per key, in save order; in "projectile" the
        // melee Knight has -1 and the Ranger 0.
        Assert.Equal("Knight,Ranger,", PlayerPrefs.GetString("ccnames"));
        Assert.Equal("-1,0,", PlayerPrefs.GetString("projectile"));

        // Loading brings the stored fractions back as percentages; a change saved under the same
        // name replaces the unit.
        Device.Execute("set CustomView 1");
        Device.Execute("call UnitCustomize LoadUnit");
        Assert.Equal(("Knight", "300"), (Text("UnitName"), Text("Health")));
        // The Knight's stored block chance 0.4 comes back as 40, and its melee setting turns
        // IsMelee on.
        Assert.Equal(40f, float.Parse(Text("BlockChance")), 3);
        Assert.True(Device.Find("IsMelee").GetComponent<Toggle>().isOn);
        Device.Execute("set CustomView 2");
        Device.Execute("call UnitCustomize LoadUnit");
        Assert.Equal(80f, float.Parse(Text("Accuracy")), 3);
        Device.Execute("set Health 90");
        // Saving under the existing name "Ranger" rewrites only its entries, so the list keeps two
        // units in order and cchp reads "300,90,".
        Device.Execute("call UnitCustomize SaveCharacter");
        Assert.Equal(new[] { "Knight", "Ranger" }, UnitCustomize.CustomUnits.Select(u => u.Name));
        Assert.Equal("300,90,", PlayerPrefs.GetString("cchp"));

        Device.Execute("set Category1 3");
        Device.Execute("set CustomView 2");
        // DeleteUnit removes the unit picked in CustomView; with Category1 on Custom, Unit1's
        // options are rebuilt to hold only the Knight.
        Device.Execute("call UnitCustomize DeleteUnit");
        Assert.Equal("Knight,", PlayerPrefs.GetString("ccnames"));
        Assert.Equal(new[] { "Knight" }, Options("Unit1"));
        Assert.Equal("Custom", Options("Category1").Last());

        Device.Execute("set CustomView 1");
        Device.Execute("call UnitCustomize DeleteUnit");
        // Deleting the last unit empties the list and ccnames and removes the Custom category. It
        // also resets the first side to category 0 with Custom false, so no side is left on a
        // category that no longer exists.
        Assert.True(Printed("No custom units"));
        Assert.Empty(UnitCustomize.CustomUnits);
        Assert.Equal("", PlayerPrefs.GetString("ccnames"));
        Assert.DoesNotContain("Custom", Options("Category1"));
        Assert.Equal((0, false), (menu.PlayerBattle[0].category.value, menu.PlayerBattle[0].Custom));
    }

    [Fact]
    public void LoadingAUnitBringsBackFullAccuracyAndTheMeleeToggle()
    {
        Menu();
        Save(1, "Sniper", "Accuracy 100");
        Save(0, "Brute");
        Device.Execute("set CustomView 1");
        Device.Execute("call UnitCustomize LoadUnit");
        Assert.Equal(100f, float.Parse(Text("Accuracy")), 3);
        // Accuracy 100 is stored as 1 - 100 / 100 = 0, and loading turns it back into 100.
        Assert.Equal(0f, UnitCustomize.CustomUnits[0].Accuracy);

        // The melee unit saved just now is loaded over the ranged toggle, on its own base character.
        Device.Execute("set CharacterView 0");
        // IsRanged is switched on before the Brute is loaded, so the asserts show LoadUnit setting
        // both toggles from the saved unit; re-saving then leaves Sniper 0 and Brute -1 in
        // "projectile".
        Device.Execute("set IsRanged 1");
        Device.Execute("set CustomView 2");
        Device.Execute("call UnitCustomize LoadUnit");
        Assert.True(Device.Find("IsMelee").GetComponent<Toggle>().isOn);
        Assert.False(Device.Find("IsRanged").GetComponent<Toggle>().isOn);
        Device.Execute("call UnitCustomize SaveCharacter");
        Assert.Equal("0,-1,", PlayerPrefs.GetString("projectile"));
    }

    [Fact]
    public void UnitsSavedUnderACommaDecimalCultureComeBackWhole()
    {
        // A clone of the invariant culture with comma decimals and period grouping; the finally
        // block restores the current culture even when a step throws.
        CultureInfo culture = CultureInfo.CurrentCulture, comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        try
        {
            CultureInfo.CurrentCulture = comma;
            Menu();
            // The values are typed the way that culture writes them: "1,5", "0,8" and "12,5".
            Save(1, "Ranger", "Accuracy 75", "AttackSpeed 1,5", "Move 0,8", "BlockChance 12,5");
            Save(0, "Knight", "Health 300");
            Engine.Reset();
            Scenes.Register();
            Menu();
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // The asserts run under the restored culture and compare with invariant floats: attack
        // 1.5, move 0.8, accuracy 75 as 0.25 and block 12.5 as 0.125, while the Knight's entries
        // after the Ranger's still read Health 300.
        Assert.Equal(new[] { "Ranger", "Knight" }, UnitCustomize.CustomUnits.Select(u => u.Name));
        UnitCustomize.CustomUnit ranger = UnitCustomize.CustomUnits[0];
        Assert.Equal((1.5f, 0.8f, 0.25f, 0.125f), (ranger.AttackMult, ranger.MoveMult, ranger.Accuracy, ranger.BlockChance));
        Assert.Equal(300, UnitCustomize.CustomUnits[1].Hp);
    }

    [Fact]
    public void TheFieldsAreClampedEveryFrame()
    {
        Menu();
        Device.Execute("set CharacterView 0");
        Device.Execute("set Health 0");
        Device.Execute("set Move 50");
        Device.Execute("set Damage -5");
        Device.Execute("set AttackRange 50");
        Engine.Run(1);
        // After one frame each out-of-range value is clamped: Health 0 to 1, Move 50 to 10, Damage
        // -5 to 0, and AttackRange 50 to 10 while IsRanged is off.
        Assert.Equal(("1", "10", "0", "10"), (Text("Health"), Text("Move"), Text("Damage"), Text("AttackRange")));

        // A ranged unit may reach further, up to 200; never below 0.
        Device.Execute("set IsRanged 1");
        Device.Execute("set AttackRange 500");
        Engine.Run(1);
        Assert.Equal("200", Text("AttackRange"));
        Device.Execute("set AttackRange -3");
        Engine.Run(1);
        Assert.Equal("0", Text("AttackRange"));
    }
}
