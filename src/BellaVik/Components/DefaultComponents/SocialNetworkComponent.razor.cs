/*
 * Renders one button per entry of a fixed table of networks. Clicking a button hands that entry's
 * URL to the Electron shell, which opens it outside the launcher window.
 */
using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BellaVik.Components.DefaultComponents;

/// <summary>
/// Links to the server's social networks, opened in the system browser.
/// </summary>
public class SocialNetworkComponent : ComponentBase
{
    private static readonly (string Name, string Url)[] Networks =
    {
        ("Discord", "https://discord.gg/syrelin"),
        ("ВКонтакте", "https://vk.com/syrelin"),
        ("Telegram", "https://t.me/syrelin")
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "social");
        foreach (var (name, url) in Networks)
        {
            // The sequence numbers 2 to 5 repeat on every loop pass, which Blazor allows. With no
            // keys, the buttons are diffed by position.
            builder.OpenElement(2, "button");
            builder.AddAttribute(3, "class", "social-link button-fade");
            // The lambda captures this pass's url, because foreach gives each pass its own
            // variable. The callback is awaited until the shell call completes.
            builder.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Electron.Shell.OpenExternalAsync(url)));
            builder.AddContent(5, name);
            builder.CloseElement();
        }
        builder.CloseElement();
    }
}
