/*
 * Tests drive the mod through its UMM entry handlers, the console GUI stub and the DateFile stub's
 * look-ups. The static constructor loads the mod once against a DateFile holding three skill rows.
 * Each test then builds a fresh save with Game(), which also resets the loveless setting and
 * installs the save as DateFile.instance. Life and Link build the life and social data that the
 * power bonus reads. Click renders the window with one clicked text and returns what it printed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HarmonyLib;
using PowerOfLove;
using UnityEngine;
using UnityModManagerNet;
using Xunit;

// The game's state, the GUI and Harmony's patches are process-wide, so all tests share one class.
public class ModTests
{
    /// <summary>
    /// Path is the test output folder, so the settings file is written and read there.
    /// </summary>
    static readonly UnityModManager.ModEntry entry = new UnityModManager.ModEntry
    {
        Info = new UnityModManager.ModInfo { Id = "PowerOfLove" },
        Path = AppContext.BaseDirectory
    };
    static readonly DateFile loaded = new DateFile();

    // Loads the mod once, as UMM does: the game's DateFile exists, with no save loaded.
    static ModTests()
    {
        // With no Settings.xml, the stub's ModSettings.Load finds no file and gives a fresh
        // settings object.
        File.Delete(Path.Combine(entry.Path, "Settings.xml"));
        // In the power tests, skill 1 (value "1") gains the bonus, while skills 2 and 3 keep their
        // base 50.
        loaded.gongFaDate[1] = new Dictionary<int, string> { { 61, "1" } };
        loaded.gongFaDate[2] = new Dictionary<int, string> { { 61, "101" } };
        loaded.gongFaDate[3] = new Dictionary<int, string> { { 61, "0" } };
        // Set before Main.Load, because loading adds skill 2000 to this instance's tables, as the
        // first test checks.
        DateFile.instance = loaded;
        Main.Load(entry);
    }

    // A loaded save: main actor 1 knows skills 1 to 3 (level 50, 5 pages read) and has skill 2000 in
    // equipped list 0.
    static DateFile Game()
    {
        // Sharing loaded.gongFaDate keeps the skill 2000 row from load time visible in every fresh
        // save.
        var game = new DateFile { mianActorId = 1, gongFaDate = loaded.gongFaDate };
        game.actorsDate[1] = new Dictionary<int, string>();
        game.actorGongFas[1] = new Dictionary<int, int[]>();
        for (int gongFaId = 1; gongFaId <= 3; gongFaId++)
        {
            // Practice level 50, 5 pages read, 0 reversed: the stub gives base power 50 and F
            // level 5 from these.
            game.actorGongFas[1][gongFaId] = new[] { 50, 5, 0 };
        }

        game.actorEquipGongFa[1] = new[] { new[] { 2000 }, new int[0] };
        // The settings are process-wide, so a loveless value left by an earlier test is cleared
        // here.
        Main.settings.loveless = false;
        return DateFile.instance = game;
    }

    /// <summary>
    /// Creates any missing level and returns the stored list, so callers change the save by adding
    /// to it.
    /// </summary>
    static List<int> Life(DateFile game, int actorId, int lifeType)
    {
        if (!game.actorLifeDate.ContainsKey(actorId))
        {
            game.actorLifeDate[actorId] = new Dictionary<int, List<int>>();
        }

        if (!game.actorLifeDate[actorId].ContainsKey(lifeType))
        {
            game.actorLifeDate[actorId][lifeType] = new List<int>();
        }

        return game.actorLifeDate[actorId][lifeType];
    }

    // Joins two actors in a new social entry of a life type (306, 309 or 312).
    static void Link(DateFile game, int lifeType, int a, int b)
    {
        // Ids count up from 100 while entries are only added: the first link gets 100, the second
        // 101.
        var socialId = 100 + game.actorSocialDate.Count;
        game.actorSocialDate[socialId] = new List<int> { a, b };
        Life(game, a, lifeType).Add(socialId);
        Life(game, b, lifeType).Add(socialId);
    }

    static string Click(string text)
    {
        var output = new StringWriter();
        // The console stays redirected after the call; each Click replaces the writer.
        Console.SetOut(output);
        // Only this text counts as clicked: the stub Toggle flips its value and Button returns
        // true for it.
        GUILayout.Clicks.Clear();
        GUILayout.Clicks.Add(text);
        entry.OnGUI(entry);
        return output.ToString();
    }

    [Fact]
    public void LoadSetsHandlersRegistersDataAndPatches()
    {
        Assert.NotNull(entry.OnToggle);
        Assert.NotNull(entry.OnGUI);
        Assert.NotNull(entry.OnSaveGUI);
        Assert.Equal("生死契阔", loaded.gongFaDate[2000][0]);
        Assert.Equal("101", loaded.gongFaDate[2000][61]);
        Assert.Equal(3, Harmony.GetAllPatchedMethods().Count());
    }

    [Fact]
    public void ToggleRefusesSwitchingOff()
    {
        Assert.False(entry.OnToggle(entry, false));
        Assert.True(entry.OnToggle(entry, true));
        Assert.True(Main.enabled);
    }

    [Fact]
    public void WindowWithoutSaveShowsOnlyTheNotice()
    {
        DateFile.instance = new DateFile();
        // With no main actor in the save, the click has no effect and only the notice is printed.
        Assert.Equal("存档未载入!" + Environment.NewLine, Click("生死契阔"));
    }

    [Fact]
    public void LearnButtonAddsSkill2000Once()
    {
        var game = Game();
        Click("生死契阔");
        Click("生死契阔");
        // The second click neither resets nor duplicates the skill; it stays at {100, 0, 0}.
        Assert.Equal(new[] { 100, 0, 0 }, game.actorGongFas[1][2000]);
    }

    [Fact]
    public void ForgetButtonKeepsAnEquippedSkill()
    {
        var game = Game();
        game.actorGongFas[1][2000] = new[] { 100, 0, 0 };
        Click("忘心弃剑");
        Assert.True(game.actorGongFas[1].ContainsKey(2000));
        // Emptying equipped list 0 is what lets the next click remove the skill.
        game.actorEquipGongFa[1][0] = new int[0];
        Click("忘心弃剑");
        Assert.False(game.actorGongFas[1].ContainsKey(2000));
    }

    [Fact]
    public void SettingIsToggledSavedAndLoaded()
    {
        Game();
        Click("都说了不能逆练啦！");
        Assert.True(Main.settings.loveless);
        // Writes Settings.xml, which Load then reads back with loveless still true.
        entry.OnSaveGUI(entry);
        Assert.True(Settings.Load<Settings>(entry).loveless);
    }

    [Fact]
    public void Skill2000HasFixedFLevel()
    {
        var game = Game();
        // The value is 10 when getSkillAdd is false and 0 when it is true, while skill 1 falls
        // through to the stub's index 1, which is 5.
        Assert.Equal(10, game.GetGongFaFLevel(1, 2000, false));
        Assert.Equal(0, game.GetGongFaFLevel(1, 2000, true));
        Assert.Equal(5, game.GetGongFaFLevel(1, 1, false));
    }

    [Fact]
    public void LovelessReversesSkill2000()
    {
        var game = Game();
        game.actorGongFas[1][2000] = new[] { 100, 0, 0 };
        Assert.Equal(0, game.GetGongFaLevel(1, 2000, 2));
        Assert.Equal(0, game.GetGongFaFTyp(1, 2000));
        Main.settings.loveless = true;
        // Six reversed pages is above the stub's threshold of 5, so the F type becomes 1.
        Assert.Equal(6, game.GetGongFaLevel(1, 2000, 2));
        Assert.Equal(1, game.GetGongFaFTyp(1, 2000));
    }

    [Fact]
    public void PowerBonusWithSpouse()
    {
        var game = Game();
        Link(game, 309, 1, 2);
        // An unknown actor or skill stays at 0, and skills 2 and 3 get no bonus.
        Assert.Equal(0, game.GetGongFaBasePower(0, 1));
        Assert.Equal(0, game.GetGongFaBasePower(1, 0));
        Assert.Equal(50, game.GetGongFaBasePower(1, 2));
        Assert.Equal(50, game.GetGongFaBasePower(1, 3));
        // A pure pair: +7.
        Assert.Equal(57, game.GetGongFaBasePower(1, 1));
        // Their lovers 3 and 4 are a pure couple: +7 more.
        Life(game, 1, 801).Add(3);
        Life(game, 2, 801).Add(4);
        Link(game, 309, 3, 4);
        Assert.Equal(64, game.GetGongFaBasePower(1, 1));
        game.actorEquipGongFa[1][0] = new int[0];
        // Without skill 2000 in equipped list 0, the bonus drops and the power returns to 50.
        Assert.Equal(50, game.GetGongFaBasePower(1, 1));
    }

    [Fact]
    public void PowerBonusReversedCountsLoversWithoutLinks()
    {
        var game = Game();
        Main.settings.loveless = true;
        Life(game, 1, 801).AddRange(new[] { 2, 3 });
        Link(game, 309, 3, 4);
        // No spouse and lover 2 without links: blow 2.
        Assert.Equal(64, game.GetGongFaBasePower(1, 1));
    }

    [Fact]
    public void PureLoveRules()
    {
        var game = Game();
        Link(game, 309, 1, 2);
        Life(game, 1, 801).Add(4);
        Assert.True(DateFile_GetGongFaBasePower_Patch.PureLove(1, 2));
        // 2's outside partner 3 is tolerated once 3 is among 1's lovers.
        Link(game, 306, 2, 3);
        Assert.False(DateFile_GetGongFaBasePower_Patch.PureLove(1, 2));
        Life(game, 1, 801).Add(3);
        Assert.True(DateFile_GetGongFaBasePower_Patch.PureLove(1, 2));
        Link(game, 309, 1, 5);
        Assert.False(DateFile_GetGongFaBasePower_Patch.PureLove(1, 2));
    }

    [Fact]
    public void GreenhatsRules()
    {
        var game = Game();
        Link(game, 306, 1, 5);
        Link(game, 312, 1, 5);
        Link(game, 309, 1, 2);
        Link(game, 312, 1, 2);
        // Both 5 and 2 share a 312 entry with actor 1, but only 5, who has no 309 link with actor
        // 1, is expected.
        Assert.Equal(new List<int> { 5 }, DateFile_GetGongFaBasePower_Patch.Greenhats(1, true));
    }

    [Fact]
    public void TheLoverOverHaveanRules()
    {
        var game = Game();
        // The result is -1 for the same actor twice and for actor 0.
        Assert.Equal(-1, DateFile_GetGongFaBasePower_Patch.TheLoverOverHavean(1, 1, true));
        Assert.Equal(-1, DateFile_GetGongFaBasePower_Patch.TheLoverOverHavean(0, 2, true));
        // Lovers 3 and 4 share one entry; 3 has a second spouse, so the pair is not pure.
        Life(game, 1, 801).Add(3);
        Life(game, 2, 801).Add(4);
        Link(game, 309, 3, 4);
        Link(game, 309, 3, 5);
        Assert.Equal(1, DateFile_GetGongFaBasePower_Patch.TheLoverOverHavean(1, 2, false));
        // The same data gives 1 or 0 depending only on the last argument.
        Assert.Equal(0, DateFile_GetGongFaBasePower_Patch.TheLoverOverHavean(1, 2, true));
    }
}
