/*
 * Renders the mods tab as one toggle per mod offered by the first server in api/servers, sorted by
 * name. OnInitializedAsync loads the mod list from OptionModsService and the saved states from
 * mods.data. It then stores a render fragment, which BuildRenderTree places inside the mods div.
 * Each toggle starts from the saved entry with the same jar, if there is one, and each change is
 * sent straight to OptionModsService for that server and mod name. A failed request or an empty
 * server list leaves the fragment null, so only the header is shown.
 */
using System.Net;
using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using NLog;
using BellaVik.Entities;
using TAIGO.ECore;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Services;
using TAIGO.ECore.Utilities;

namespace BellaVik.Components.DefaultComponents;

public class SettingsModsComponent : ComponentBase
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    [Inject] private IJSRuntime JSRuntime { get; set; }

    private RenderFragment RenderFragment { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "box");
        builder.AddMarkupContent(2, "<div class=\"mods-tab-header\">Управление модами</div>\n    ");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "mods");
        builder.AddContent(5, RenderFragment);
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        var response = await TAIGO.ECore.ApiClient.GetAsync("api/servers", false);
        if (response.StatusCode != HttpStatusCode.OK)
        {
            Logger.Error("Error connect to server");
            return;
        }

        var servers = Utils.toObject<List<ClientServer>>(response.Content);

        // With no servers the fragment is never set, so the mods area renders empty.
        if (servers.Count == 0)
        {
            Logger.Error("Servers is null");
        }
        else
        {
            var server = servers.First();
            
            var mods = await OptionModsService.GetModsAsync(server.Id);
            // The states saved in mods.data, read once before the fragment is built.
            var saved = File.Exists("mods.data")
                ? Utils.toObject<List<ModsFile>>(await File.ReadAllTextAsync("mods.data"))
                : new List<ModsFile>();

            RenderFragment = builder =>
            {
                // The mod list and the saved states are captured by the lambda, so later renders
                // reuse them without fetching again.
                foreach (var mod in mods.OrderBy(e => e.Name))
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "mod");
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "class", "about");
                    builder.OpenElement(4, "div");
                    builder.AddAttribute(5, "class", "mod-name");
                    builder.AddContent(6, mod.Name);
                    builder.CloseElement();
                    builder.AddMarkupContent(7, "\n                        ");
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "mod-desc");
                    builder.AddContent(10, mod.Description);
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(11, "\n\n                    ");
                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "toggle");
                    // A fresh random suffix for each mod on each render ties the checkbox id to
                    // its label's for attribute. Clicking the styled label then toggles the box.
                    var modRandomName = TAIGO.ECore.Utilities.StringUtils.RandomString(8, false);

                    // The box starts from the state saved in mods.data, or from ActiveInDefault
                    // when none is saved.
                    builder.OpenElement(14, "input");
                    builder.AddAttribute(15, "type", "checkbox");
                    builder.AddAttribute(16, "id", "dark-mode-" + modRandomName);
                    builder.AddAttribute(17, "class", "input");
                    // Saved entries are matched by jar, and the first matching entry wins. The
                    // null-conditional falls back to ActiveInDefault when nothing matches.
                    builder.AddAttribute(18, "checked", saved.FirstOrDefault(e => e.jar == mod.jar)?.Enable ?? mod.ActiveInDefault);
                    // Each change sends the box's new state, so clicking it again sends the other value.
                    builder.AddAttribute(20, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, async e =>
                        await OptionModsService.SetModStateAsync(server.Id, mod.Name, (bool)e.Value)));
                    builder.CloseElement();

                    builder.OpenElement(27, "label");
                    // This must be the same id as the checkbox above, or the label does not act on
                    // it.
                    builder.AddAttribute(28, "for", "dark-mode-" + modRandomName);
                    builder.AddAttribute(29, "class", "label");
                    builder.AddMarkupContent(30, "<div class=\"circle\"></div>");
                    builder.CloseElement();

                    builder.CloseElement();
                    builder.CloseElement();
                }
            };
        }
    }
}
