using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BellaVik.Components.Pages;

/// <summary>
/// Shown outside development when a request fails.
/// </summary>
[Route("/Error")]
public class Error : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h1>Ошибка</h1>\n<p>При обработке запроса произошла ошибка.</p>");
    }
}
