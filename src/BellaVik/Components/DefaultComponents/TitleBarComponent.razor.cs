/*
 * Renders a bar in a fixed order: the parent's ChildContent first, then an empty drag element,
 * then minimise and close buttons. The two buttons act on the window that ElectronHelper returns
 * at the moment of the click.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using TAIGO.ECore.Utilities;

namespace BellaVik.Components.DefaultComponents;

/// <summary>
/// Title bar of the frameless window: the page's own buttons, a drag area, and minimise and close
/// buttons acting on the window.
/// </summary>
public class TitleBarComponent : ComponentBase
{
    /// <summary>
    /// Null when the parent passes no content, and AddContent then adds nothing for it.
    /// </summary>
    [Parameter] public RenderFragment ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(1, "div");
        builder.AddAttribute(2, "class", "title-bar");
        builder.AddContent(3, ChildContent);
        builder.AddMarkupContent(4, "<div class=\"drag\"></div>\n    ");
        builder.OpenElement(5, "button");
        builder.AddAttribute(6, "class", "window-button button-fade");
        // GetWindow is called inside the handler, on each click, rather than at render time. The
        // handler is synchronous, so the callback completes as soon as Minimize returns.
        builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ElectronHelper.GetWindow().Minimize()));
        // Added as markup, so the HTML entity reaches the page as a character: an em dash here and
        // a cross on the close button.
        builder.AddMarkupContent(8, "&#8212;");
        builder.CloseElement();
        builder.OpenElement(9, "button");
        builder.AddAttribute(10, "class", "window-button button-fade");
        builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ElectronHelper.GetWindow().Close()));
        builder.AddMarkupContent(12, "&#10005;");
        builder.CloseElement();
        builder.CloseElement();
    }
}
