/*
 * Renders Home with bUnit against the test backend and the stubbed services, and checks its
 * behaviour through files, page markup and the in-memory log. The tests cover four things: a
 * nickname is saved to username.taigo, Play walks the stub starter's stages and logs one launch
 * line, Play with no nickname or with a failing servers call leaves the button in place, and news
 * entries with blank text are left out.
 */
using BellaVik.Components.Pages;
using Bunit;
using TAIGO.ECore.Services;

namespace BellaVik.Tests;

public class HomeTests : LauncherTest
{
    [Fact]
    public async Task NicknameIsSavedAndShownOnTheNextVisit()
    {
        await Render<Home>().Find(".text-wrapper-2").ChangeAsync("Steve");

        Assert.Equal("Steve", File.ReadAllText("username.taigo"));
        Assert.Equal("Steve", Render<Home>().Find(".text-wrapper-2").GetAttribute("value"));
    }

    [Fact]
    public async Task PlayShowsTheProgressAndLaunchesWithTheSavedSettings()
    {
        // The launch line checked at the end must echo this value as 3000 MB.
        File.WriteAllText("memory.data", "3000");
        await AssembliesService.SetAssemblyAsync(1, "Lite");
        // The stub looks the mod up by name in the backend's server list through First, so the
        // name must exist there or the call throws.
        await OptionModsService.SetModStateAsync(1, "Minimap", true);
        var home = Render<Home>();
        home.Find(".text-wrapper-2").Change("Steve");
        home.Find(".play").Click();
        // The first stub stage reports stage 1 of 3 with progress 0.
        home.WaitForAssertion(() => Assert.StartsWith("Загрузка [1/3]", home.Find(".loading-text-1").TextContent));
        // "Checking the game data" is longer than 20 characters, so it is cut to 17 and "...".
        Assert.StartsWith("Checking the game... [", home.Find(".loading-text-2").TextContent);
        // The starter reports 0, 50 and 100 in each stage and waits 400 ms after each report.
        // Three stages therefore take about 9 × 400 = 3.6 s, well inside the 15 s wait.
        home.WaitForAssertion(() => Assert.NotEmpty(home.FindAll(".play")));
        // Once the launch has ended, the page is no longer re-rendered every 500 ms.
        Thread.Sleep(600);
        var renders = home.RenderCount;
        // 1100 ms covers two 500 ms intervals, so a timer still running would have raised
        // RenderCount.
        Thread.Sleep(1100);
        Assert.Equal(renders, home.RenderCount);
        // Matched against the starter's Logger.Info text. The memory target's layout keeps only
        // the message, so the line starts with "Launch:".
        Assert.Contains(Log.Logs, line => line.StartsWith("Launch: user Steve, memory 3000 MB, server SYRELIN RolePlay (1), assembly Lite"));
    }

    [Fact]
    public void PlayWithoutNicknameOrBackendKeepsTheButton()
    {
        var home = Render<Home>();
        home.Find(".play").Click();
        // Gives any request time to reach the backend. The test expects none at all when there is
        // no nickname.
        Thread.Sleep(300);
        Assert.Equal(0, Backend.ServerRequests);
        Assert.NotEmpty(home.FindAll(".play"));

        // The backend then answers the servers call with 500. ApiClient has only the one domain,
        // so that 500 is what the page receives.
        Backend.ServersStatus = 500;
        home.Find(".text-wrapper-2").Change("Steve");
        home.Find(".play").Click();
        home.WaitForAssertion(() => Assert.Contains("Error connect to server", Log.Logs));
        home.WaitForAssertion(() => Assert.NotEmpty(home.FindAll(".play")));
    }

    [Fact]
    public void NewsShowsDatedEntriesWithText()
    {
        // A local time in round-trip format carries its offset, so the page is expected to show
        // 14:30 in any time zone.
        var published = new DateTime(2026, 12, 1, 14, 30, 0, DateTimeKind.Local).ToString("o");
        Backend.News = $$"""
            [{ "author": "Admin", "description": "Open!", "published": "{{published}}" },
             { "author": "Admin", "description": " ", "published": "{{published}}" }]
            """;
        var home = Render<Home>();
        home.WaitForAssertion(() => Assert.Single(home.FindAll(".news-element")));
        Assert.Equal("01.12.2026 14:30", home.Find(".date-text").TextContent);
        Assert.Equal("Admin", home.Find(".owner").TextContent);
        Assert.Equal("Open!", home.Find(".news-element .description").TextContent);

        // An entry without description or published is expected to produce a log line and no news
        // element.
        Backend.News = """[{ "author": "Admin" }]""";
        home = Render<Home>();
        home.WaitForAssertion(() => Assert.NotEmpty(Log.Logs));
        Assert.Empty(home.FindAll(".news-element"));
    }
}
