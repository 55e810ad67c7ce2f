/*
 * Tests the settings page and its parts against the stubs. Tabs and title bar buttons are checked
 * through the lines the stub window prints. Memory, folder and assembly choices are checked
 * through the files written in the per-test folder. Mod toggles are checked by reading mods.data
 * back as ModsFile entries.
 */
using BellaVik.Components.DefaultComponents;
using BellaVik.Components.Pages;
using BellaVik.Entities;
using Bunit;
using Microsoft.AspNetCore.Components;
using TAIGO.ECore.Utilities;

namespace BellaVik.Tests;

public class SettingsTests : LauncherTest
{
    [Fact]
    public async Task TabsSwitchAndTheTitleBarButtonsMoveTheWindow()
    {
        await Render<Home>().Find(".settings").ClickAsync(new());
        // Redirect prints BindUrl plus the path, so the settings button is expected to pass
        // "/settings".
        Assert.Contains("window: loads http://localhost:5000/settings", Output.ToString());

        var settings = Render<Settings>();
        await settings.FindAll(".tab")[1].ClickAsync(new());
        // The mods tab fills from the backend asynchronously, so the test waits for both mods to
        // appear.
        settings.WaitForAssertion(() => Assert.Equal(2, settings.FindAll(".mod").Count));
        await settings.FindAll(".tab")[0].ClickAsync(new());
        Assert.NotEmpty(settings.FindAll(".memory-text"));
        await settings.Find(".title-bar .settings").ClickAsync(new());
        await settings.FindAll(".window-button")[0].ClickAsync(new());
        await settings.FindAll(".window-button")[1].ClickAsync(new());
        // The three actions must print in this order: back to the root page, minimise, close.
        // ReplaceLineEndings lets the expected text also match \r\n output.
        Assert.Contains("window: loads http://localhost:5000/\nwindow: minimises\nwindow: closes", Output.ToString().ReplaceLineEndings("\n"));
    }

    [Fact]
    public async Task MemoryShowsAutoWithoutAFileAndSavesTheChosenStep()
    {
        var settings = Render<SettingsMineCraftComponent>();
        Assert.Equal("AUTO", settings.Find(".memory-text").TextContent);

        // The input value 4 is a step of the control, not megabytes. The test only requires that a
        // non-zero value is saved, that the label shows it with "MB", and that reopening selects
        // step 4 again.
        await settings.Find("#input").ChangeAsync("4");

        Assert.NotEqual("0", File.ReadAllText("memory.data"));
        Assert.Equal(File.ReadAllText("memory.data") + "MB", settings.Find(".memory-text").TextContent);
        var reopened = Render<SettingsMineCraftComponent>();
        reopened.WaitForAssertion(() => Assert.Equal("4", reopened.Find("#input").GetAttribute("value")));
    }

    [Fact]
    public async Task ChosenFolderIsSavedAndOpenedAndACancelKeepsIt()
    {
        var settings = Render<SettingsMineCraftComponent>();
        // The stub dialog reads one console line: "/games" is accepted as the folder. The next
        // empty line returns an empty array, which is a cancel and must leave "/games" saved.
        Console.SetIn(new StringReader("/games\n"));
        await settings.Find(".path").ClickAsync(new());
        Console.SetIn(new StringReader("\n"));
        await settings.Find(".path").ClickAsync(new());

        Assert.Equal("/games", Render<SettingsMineCraftComponent>().Find(".path").TextContent);
        await settings.Find(".screen-button").ClickAsync(new());
        // The expected path is built with Path.Combine, so it uses the platform's separator.
        Assert.Contains($"shell: opens {Path.Combine("/games", "TAIGO.ECore", "minecraft")}", Output.ToString());
    }

    [Fact]
    public async Task ChosenAssemblyIsSavedForTheServer()
    {
        var settings = Render<SettingsMineCraftComponent>();
        // One option for each of the server's assemblies, Classic and Lite, once the backend has
        // answered.
        settings.WaitForAssertion(() => Assert.Equal(2, settings.FindAll("option").Count));

        await settings.Find("select").ChangeAsync("Lite");

        var reopened = Render<SettingsMineCraftComponent>();
        // The choice is stored in assemblies.data under server id 1, and a new render marks it as
        // selected.
        reopened.WaitForAssertion(() => Assert.Equal("Lite", reopened.Find("option[selected]").GetAttribute("value")));
    }

    [Fact]
    public async Task ModTogglesSaveEachStateAndReopenWithTheSavedOne()
    {
        var mods = Render<SettingsModsComponent>();
        // The test expects Minimap before Shaders, although the backend lists Shaders first.
        mods.WaitForAssertion(() => Assert.Equal(new[] { "Minimap", "Shaders" }, mods.FindAll(".mod-name").Select(e => e.TextContent)));
        // With no mods.data, the first input follows Minimap's activeInDefault, which is true.
        Assert.True(mods.Find(".input").HasAttribute("checked"));

        // Each change replaces minimap.jar's entry, because the stub removes it before adding the
        // new one. That keeps exactly one entry, which Single relies on.
        await mods.Find(".input").ChangeAsync(new ChangeEventArgs { Value = false });
        Assert.False(SavedState("minimap.jar"));
        await mods.Find(".input").ChangeAsync(new ChangeEventArgs { Value = true });
        Assert.True(SavedState("minimap.jar"));
        await mods.Find(".input").ChangeAsync(new ChangeEventArgs { Value = false });

        var reopened = Render<SettingsModsComponent>();
        reopened.WaitForAssertion(() => Assert.Equal(2, reopened.FindAll(".input").Count));
        // After the final toggle to false, the saved state overrides Minimap's default of true.
        Assert.False(reopened.Find(".input").HasAttribute("checked"));
    }

    /// <summary>
    /// ModsFile's jar and Enable names match the stub's saved record. toObject also ignores case.
    /// </summary>
    private static bool SavedState(string jar) =>
        Utils.toObject<List<ModsFile>>(File.ReadAllText("mods.data")).Single(e => e.jar == jar).Enable;
}
