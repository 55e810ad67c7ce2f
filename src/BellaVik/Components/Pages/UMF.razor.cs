/*
 * Shows a full-page message at /umf whose title, text and optional loading ring come from the
 * query string. OnInitialized reads header, description and loadingAnim from the current URL, and
 * BuildRenderTree renders them under the title bar. The page runs in interactive server mode
 * without prerendering.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.AspNetCore.WebUtilities;
using BellaVik.Components.DefaultComponents;

namespace BellaVik.Components.Pages;

[Route("/umf")]
[UMF.ServerRenderModeAttribute]
public class UMF : ComponentBase
{
    [Inject] private NavigationManager NavManager { get; set; }
    [Inject] private IJSRuntime JSRuntime { get; set; }

    public string header { get; set; }

    public string description { get; set; }

    public bool loadingAnim { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<link rel=\"stylesheet\" href=\"css/umf.css\">\r\n");
        builder.OpenElement(1, "section");
        builder.AddAttribute(2, "class", "umf");
        builder.OpenComponent<TitleBarComponent>(3);
        builder.CloseComponent();
        builder.AddMarkupContent(4, "\r\n    <div class=\"logo\"></div>\r\n    ");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "header");
        builder.AddContent(7, header);
        builder.CloseElement();
        builder.AddMarkupContent(8, "\r\n    ");
        builder.OpenElement(9, "div");
        builder.AddAttribute(10, "class", "description");
        builder.AddContent(11, description);
        builder.CloseElement();
        if (loadingAnim)
            builder.AddMarkupContent(12,
                "<div class=\"loading-ring\"><span id=\"ring\" class=\"img btn-ring btn-process\"></span></div>");
        builder.CloseElement();
    }

    protected override void OnInitialized()
    {
        var uri = NavManager.ToAbsoluteUri(NavManager.Uri);
        // A missing parameter leaves header or description null, which renders an empty div.
        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("header", out var newHeader)) header = newHeader;
        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("description", out var newDescription))
            description = newDescription;

        if (QueryHelpers.ParseQuery(uri.Query).TryGetValue("loadingAnim", out var newLoadingAnim))
            loadingAnim = bool.TryParse(newLoadingAnim, out var loadingAnimParse) ? loadingAnimParse : false;
    }

    private sealed class ServerRenderModeAttribute : RenderModeAttribute
    {
        public override IComponentRenderMode Mode => new InteractiveServerRenderMode(false);
    }
}
