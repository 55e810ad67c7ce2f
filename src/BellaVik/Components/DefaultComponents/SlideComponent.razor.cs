using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BellaVik.Components.DefaultComponents;

/// <summary>
/// The slide banner on the home page.
/// </summary>
public class SlideComponent : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"slide\"><img class=\"slide-image\" src=\"img/slide.png\"></div>");
    }
}
