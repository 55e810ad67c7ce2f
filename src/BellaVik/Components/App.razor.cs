/*
 * Builds the page shell by hand with RenderTreeBuilder. Each OpenElement or OpenComponent call is
 * paired with a later Close call, and children are added between the two, so the pairs must stay
 * balanced and in this order.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Microsoft.AspNetCore.Components.Web;
using RouteData = Microsoft.AspNetCore.Components.RouteData;

namespace BellaVik.Components;

/// <summary>
/// The root document: the head, the router over this assembly's pages and the Blazor script.
/// </summary>
public class App : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Each call gets a fixed sequence number. Blazor uses these numbers to match frames
        // between renders, so they stay constant per call site and rise in source order.
        builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "ru");
        builder.OpenElement(3, "head");
        builder.AddMarkupContent(4, "<meta charset=\"utf-8\">\n    <base href=\"/\">\n    <title>SYRELIN RolePlay</title>\n    <link rel=\"stylesheet\" href=\"css/app.css\">\n    ");
        // HeadOutlet renders whatever pages contribute to the head through HeadContent or
        // PageTitle.
        builder.OpenComponent<HeadOutlet>(5);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(6, "body");
        builder.OpenComponent<Router>(7);
        builder.AddAttribute(8, "AppAssembly", typeof(App).Assembly);
        // The Found template receives the matched RouteData and returns a fragment that writes to
        // its own builder, named found. That builder renders a RouteView for the matched page.
        builder.AddAttribute(9, "Found", (RenderFragment<RouteData>)(routeData => found =>
        {
            found.OpenComponent<RouteView>(10);
            found.AddAttribute(11, "RouteData", routeData);
            found.CloseComponent();
        }));
        builder.CloseComponent();
        // The script comes after the router inside body, so the server-rendered markup is already
        // in place when Blazor starts.
        builder.AddMarkupContent(12, "\n    <script src=\"_framework/blazor.web.js\"></script>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
