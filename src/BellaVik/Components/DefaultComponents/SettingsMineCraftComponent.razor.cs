/*
 * Renders the game settings tab: a RAM slider, the install folder, a button that opens the game
 * folder, and a build selector. The slider works in eighteenths of the memory available to the
 * process. OnInitializedAsync turns the megabytes stored in memory.data into a slider step,
 * OnChangeMemory turns a step back into megabytes and writes it to that file, and BuildRenderTree
 * turns the step into the MB label and the tick labels. The build list and the current build come
 * from the first server returned by api/servers, and SetAssemblyAsync fetches that list again to
 * store a new choice. The folder path is read from DirectoryService on every render and changed
 * through a native folder dialog.
 */
using System.Net;
using ElectronSharp.API;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using NLog;
using BellaVik.Entities;
using TAIGO.ECore;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Services;
using TAIGO.ECore.Utilities;

namespace BellaVik.Components.DefaultComponents;

public class SettingsMineCraftComponent : ComponentBase
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    [Inject] private IJSRuntime JSRuntime { get; set; }
    private string SelectedAssembly { get; set; }
    private List<string> Assemblies { get; set; } = new List<string>();
    /// <summary>
    /// Memory the GC reports as available, in megabytes. Each slider step is _total / 18 MB,
    /// rounded down by integer division.
    /// </summary>
    private long _total;
    /// <summary>
    /// Starts at 0, so with no memory.data the label shows AUTO, as the launch uses its default.
    /// </summary>
    private long _memory = 0;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<script src=\"/js/slider.js\"></script>\n\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "box");
        builder.AddMarkupContent(3, "<div class=\"header\">Управление ОЗУ</div>\n    ");
        builder.AddMarkupContent(4, "<div class=\"description\">Изменяйте количество оперативной памяти на игру</div>");
        // Step 0 means nothing is stored. Any other step shows step times one eighteenth of
        // _total: with _total 16384, step 6 shows 6 * 910 = 5460MB.
        if (_memory == 0)
        {
            builder.AddMarkupContent(5, "<div class=\"memory-text\">AUTO</div>");
        }
        else
        {
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "memory-text");
            builder.AddContent(8, _memory * (_total / 18));
            builder.AddContent(9, "MB");
            builder.CloseElement();
        }

        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", "range-container");
        builder.OpenElement(12, "div");
        builder.AddAttribute(13, "class", "range-item");
        builder.OpenElement(14, "div");
        builder.AddAttribute(15, "class", "range-input d-flex position-relative");
        builder.OpenElement(16, "input");
        builder.AddAttribute(17, "id", "input");
        builder.AddAttribute(18, "type", "range");
        builder.AddAttribute(19, "min", "0");
        builder.AddAttribute(20, "max", "18");
        builder.AddAttribute(21, "class", "form-range");
        builder.AddAttribute(22, "name", "dataShared");
        // The slider value is the step index from 0 to 18, not a number of megabytes.
        builder.AddAttribute(23, "value", _memory);
        builder.AddAttribute(24, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChangeMemory));
        builder.CloseElement();
        builder.AddMarkupContent(25, "\n                ");
        builder.AddMarkupContent(26, "<div class=\"range-line\"><span class=\"active-line\"></span></div>\n                ");
        builder.AddMarkupContent(27, "<div class=\"dot-line\"><span class=\"active-dot\"></span></div>");
        builder.CloseElement();
        builder.AddMarkupContent(28, "\n            ");
        builder.OpenElement(29, "ul");
        builder.AddAttribute(30, "class", "list-inline list-unstyled");
        builder.AddMarkupContent(31, "<li class=\"list-inline-item\"><span>AUTO</span></li>");
        // These are five labels at every third step. With _total 16384 they read 2730, 5460, 8190,
        // 10920 and 13650. AUTO stands for step 0, and the final label shows _total itself for
        // step 18.
        for (var step = 1; step <= 5; step++)
        {
            builder.OpenElement(32, "li");
            builder.AddAttribute(33, "class", "list-inline-item");
            builder.OpenElement(34, "span");
            builder.AddContent(35, _total / 18 * step * 3);
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenElement(36, "li");
        builder.AddAttribute(37, "class", "list-inline-item");
        builder.OpenElement(38, "span");
        builder.AddContent(39, _total);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(40, "''\n        ");
        builder.CloseElement();
        builder.CloseElement();
        builder.AddMarkupContent(41, "\n\n    ");
        builder.AddMarkupContent(42, "<div class=\"header dir-header\">Путь установки игры</div>\n    ");
        builder.OpenElement(43, "div");
        builder.AddAttribute(44, "class", "path");
        // Clicking the path opens the folder picker. The EventCallback re-renders this component
        // after the handler, so the new path from GetDirPath is displayed.
        builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await SetDefaultDir()));
        builder.AddContent(46, DirectoryService.GetDirPath());
        builder.CloseElement();
        builder.AddMarkupContent(47, "\n\n    ");
        builder.AddMarkupContent(48, "<div class=\"header dir-header\">Другое</div>\n    ");
        builder.OpenElement(49, "div");
        builder.AddAttribute(50, "class", "other-group");
        builder.OpenElement(51, "div");
        builder.AddAttribute(52, "class", "screen-button button-fade");
        builder.AddAttribute(53, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () =>
            await Electron.Shell.OpenExternalAsync(Path.Combine(DirectoryService.GetDirPath(), "TAIGO.ECore", "minecraft"))));
        builder.AddMarkupContent(54, "<div class=\"text-wrapper-15\">Папка игры</div>");
        builder.CloseElement();
        builder.AddMarkupContent(55, "\n\n        ");
        builder.OpenElement(56, "select");
        builder.AddAttribute(57, "class", "select button-fade");
        // Each option's value is the build name itself, and SetAssemblyAsync stores it for the
        // first server.
        builder.AddAttribute(58, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this,
            async (ChangeEventArgs e) => await SetAssemblyAsync(e.Value.ToString())));
        // The list is empty until the server data loads, and it stays empty if that request fails
        // or returns no servers, leaving the select with no options.
        foreach (var assembly in Assemblies)
        {
            if (assembly == SelectedAssembly)
            {
                builder.OpenElement(59, "option");
                builder.AddAttribute(60, "selected");
                builder.AddAttribute(61, "value", assembly);
                builder.AddMarkupContent(62, "Сборка: ");
                builder.AddContent(63, assembly);
                builder.CloseElement();
            }
            else
            {
                builder.OpenElement(64, "option");
                builder.AddAttribute(65, "value", assembly);
                builder.AddMarkupContent(66, "Сборка: ");
                builder.AddContent(67, assembly);
                builder.CloseElement();
            }
        }

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        // Takes the available memory in bytes and divides it by 1024 twice to get megabytes.
        _total = GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / 1024 / 1024;

        var memoryExists = File.Exists("memory.data");
        var memoryValue = 0;
        // A missing or non-numeric file leaves memoryExists false, so _memory stays 0 and the
        // label shows AUTO.
        if (memoryExists)
            memoryExists = int.TryParse(await File.ReadAllTextAsync("memory.data"), out memoryValue);

        if (memoryExists)
            _memory = memoryValue / (_total / 18);

        // Renders the memory controls now, before the server request below is awaited.
        StateHasChanged();

        var response = await TAIGO.ECore.ApiClient.GetAsync("api/servers", false);
        if (response.StatusCode != HttpStatusCode.OK)
        {
            Logger.Error("Error connect to server");
            return;
        }

        var servers = Utils.toObject<List<ClientServer>>(response.Content);
        if (servers.Count == 0)
        {
            Logger.Error("Servers is null");
            return;
        }

        // Only the first server is used, both here and in SetAssemblyAsync.
        var server = servers.First();
        Assemblies = await AssembliesService.GetAssemblyListAsync(server.Id);
        SelectedAssembly = await AssembliesService.GetAssemblyAsync(server.Id);
    }

    /// <summary>
    /// Fetches the server list again on each change instead of reusing the one from initialization,
    /// then stores the build for the first server. A failed request or an empty list is logged, and
    /// the choice is not stored.
    /// </summary>
    private async Task SetAssemblyAsync(string assembly)
    {
        var response = await TAIGO.ECore.ApiClient.GetAsync("api/servers", false);
        if (response.StatusCode != HttpStatusCode.OK)
        {
            Logger.Error("Error connect to server");
            return;
        }

        var servers = Utils.toObject<List<ClientServer>>(response.Content);
        if (servers.Count == 0)
        {
            Logger.Error("Servers is null");
            return;
        }

        var server = servers.First();
        await AssembliesService.SetAssemblyAsync(server.Id, assembly);
    }

    private async Task OnChangeMemory(ChangeEventArgs args)
    {
        // A missing value is treated as step 1.
        if (args.Value == null) args.Value = "1";
        _memory = int.Parse(args.Value.ToString());
        // Stores megabytes, not the step: with _total 16384, step 6 writes 910 * 6 = 5460. Step 0
        // writes 0, which reads back as AUTO.
        await File.WriteAllTextAsync("memory.data", (_total / 18 * _memory).ToString());
    }

    private async Task SetDefaultDir()
    {
        var dialog = new ElectronSharp.API.Entities.OpenDialogOptions
        {
            Properties = new[]
            {
                ElectronSharp.API.Entities.OpenDialogProperty.openDirectory
            }
        };

        var path = await Electron.Dialog.ShowOpenDialogAsync(ElectronHelper.GetWindow(), dialog);

        // A cancelled dialog returns no paths, and the stored directory is kept.
        if (path == null || !path.Any()) return;

        await DirectoryService.SetDirPath(path.First());
    }
}
