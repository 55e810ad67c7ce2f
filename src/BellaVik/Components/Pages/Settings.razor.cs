/*
 * Routes /settings to a page with a title bar holding a back button, two tabs, and the body of the
 * active tab. The body is the renderFragment property, which starts on the game settings
 * component. Each tab's click handler swaps in a fragment for its own component, and the re-render
 * that follows the click shows it. The page runs in interactive server mode with prerendering
 * turned off.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using BellaVik.Components.DefaultComponents;
using TAIGO.ECore.Utilities;

namespace BellaVik.Components.Pages;

[Route("/settings")]
[Settings.ServerRenderModeAttribute]
public class Settings : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; }
    /// <summary>
    /// This is the tab shown on the first render.
    /// </summary>
    private RenderFragment renderFragment { get; set; } = builder =>
    {
        builder.OpenComponent<SettingsMineCraftComponent>(0);
        builder.CloseComponent();
    };

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<link rel=\"stylesheet\" href=\"css/settings.css\">\r\n\r\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "settings");
        builder.OpenComponent<TitleBarComponent>(3);
        // The back button and the header go to the title bar as its ChildContent fragment.
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenElement(5, "button");
            titleBuilder.AddAttribute(6, "class", "settings button-fade");
            titleBuilder.AddAttribute(7, "onclick",
                EventCallback.Factory.Create<MouseEventArgs>(this, async () => await ElectronHelper.Redirect("/")));
            titleBuilder.AddMarkupContent(8, "<div class=\"text-wrapper-16\">Назад</div>");
            titleBuilder.CloseElement();
            titleBuilder.AddMarkupContent(9, "\r\n        ");
            titleBuilder.AddMarkupContent(10,
                "<div class=\"settings-header\"><div class=\"settings-text\">НАСТРОЙКИ</div>\r\n            <img class=\"image-2\" src=\"img/2x.png\"></div>");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(11, " \r\n\r\n    ");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "tabs");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "tab button-fade");
        // Both handlers only replace the fragment, and the EventCallback re-render after the click
        // performs the switch. Switching to the other component type puts a new instance in place,
        // so its OnInitializedAsync runs again and reloads its data.
        builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetMineCraftSettings()));
        builder.AddMarkupContent(17, "<div class=\"tab-text\">MineCraft</div>");
        builder.CloseElement();
        builder.AddMarkupContent(18, "\r\n        ");
        builder.OpenElement(19, "div");
        builder.AddAttribute(20, "class", "tab button-fade");
        builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SetModsSettings()));
        builder.AddMarkupContent(22, "<div class=\"tab-text\">Моды</div>");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(23, "\r\n\r\n    ");
        builder.AddContent(24, renderFragment);
        builder.CloseElement();
    }

    private void SetMineCraftSettings() => renderFragment = builder =>
    {
        builder.OpenComponent<SettingsMineCraftComponent>(0);
        builder.CloseComponent();
    };

    private void SetModsSettings() => renderFragment = builder =>
    {
        builder.OpenComponent<SettingsModsComponent>(0);
        builder.CloseComponent();
    };

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        /// <summary>
        /// Passing false turns prerendering off for this page.
        /// </summary>
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
