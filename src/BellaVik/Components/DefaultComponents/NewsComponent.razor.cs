/*
 * Fetches the news list from the server API once, when the component initializes, and shows it in
 * a titled news panel. OnInitializedAsync parses the response and stores a render fragment built
 * from it, and BuildRenderTree places that fragment inside the view div. Until the request
 * completes, or if it fails, the fragment is null and the view stays empty. Items with a blank
 * description are skipped, and each remaining item shows its local publication time, its author
 * and its text.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;
using System.Net;
using TAIGO.ECore;
using TAIGO.ECore.Entities;
using TAIGO.ECore.Utilities;
using NLog;
using Entities_RolePlay.Components.Pages;

namespace BellaVik.Components.DefaultComponents;

public class NewsComponent : ComponentBase
{
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    [Inject] private IJSRuntime JSRuntime { get; set; }
    private RenderFragment RenderFragment { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<link rel=\"stylesheet\" href=\"css/news.css\">\n\n\n");
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "news");
        builder.AddMarkupContent(3, "<div class=\"news-header\"><div class=\"news-title\">НОВОСТИ</div></div>\n    ");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "view");
        // This is null before loading finishes and after any failure, and then nothing renders
        // here. Blazor renders again after OnInitializedAsync completes, which picks up the
        // assigned fragment.
        builder.AddContent(6, RenderFragment);
        builder.CloseElement();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        try
        {
            var response = await TAIGO.ECore.ApiClient.GetAsync("api/news", false);
            // Any status other than 200 returns without logging, so RenderFragment stays null and
            // the panel shows only its header.
            if (response.StatusCode != HttpStatusCode.OK) return;

            // Parsed before the fragment is built, so bad data fails inside the catch below.
            var news = Utils.toObject<List<DiscordNews>>(response.Content);
            // The lambda captures the parsed list and runs on every render, so the filtering and
            // date formatting are redone on each render.
            RenderFragment = builder =>
            {
                // Null, empty or whitespace-only descriptions are dropped, so an item that has a
                // date and author but no text never appears.
                foreach (var newsDiscordMessage in news.Where(newsDiscordMessage =>
                             !String.IsNullOrWhiteSpace(newsDiscordMessage.description)))
                {
                    builder.OpenElement(0, "div");
                    builder.AddAttribute(1, "class", "news-element");
                    builder.OpenElement(2, "div");
                    builder.AddAttribute(3, "class", "date");
                    builder.OpenElement(4, "span");
                    builder.AddAttribute(5, "class", "date-text");
                    // "HH" is the 24-hour clock, so 14:30 shows as 14:30.
                    builder.AddContent(6, newsDiscordMessage.published.ToLocalTime().ToString("dd.MM.yyyy HH:mm"));
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.AddMarkupContent(7, "\n                            ");
                    builder.OpenElement(8, "div");
                    builder.AddAttribute(9, "class", "owner");
                    builder.AddContent(10, newsDiscordMessage.author);
                    builder.CloseElement();
                    builder.AddMarkupContent(11, "\n                            ");
                    builder.OpenElement(12, "p");
                    builder.AddAttribute(13, "class", "description");
                    builder.AddContent(14, newsDiscordMessage.description);
                    builder.CloseElement();
                    builder.AddMarkupContent(15, "\n                            <div class=\"line\"></div>");
                    builder.CloseElement();
                }
            };
        }
        catch (Exception ex)
        {
            // This covers failures of the request and of parsing, and in both cases the fragment
            // is never assigned. Exceptions thrown later, while the fragment renders, happen
            // outside this block.
            Logger.Error(ex);
        }
    }
}
