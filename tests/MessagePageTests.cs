/*
 * Checks that the UMF page takes its header, description and spinner flag from the query string,
 * which has the same shape Core builds for its message URLs.
 */
using BellaVik.Components.Pages;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace BellaVik.Tests;

public class MessagePageTests : LauncherTest
{
    [Fact]
    public void ShowsTheTextsAndTheSpinnerFromTheQuery()
    {
        var navigation = Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("umf?header=A&description=B&loadingAnim=true");
        var page = Render<UMF>();
        Assert.Equal("A", page.Find(".header").TextContent);
        Assert.Equal("B", page.Find(".description").TextContent);
        Assert.NotEmpty(page.FindAll(".loading-ring"));

        // "nope" is not a boolean, and the test expects the spinner to stay hidden, just as it
        // would for false.
        navigation.NavigateTo("umf?header=A&loadingAnim=nope");
        Assert.Empty(Render<UMF>().FindAll(".loading-ring"));
    }
}
