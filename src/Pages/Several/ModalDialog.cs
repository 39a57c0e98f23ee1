/*
 * A modal dialog that keeps its own visibility. A parent holds a reference to it and calls Open or
 * Close, and each sets Visible and asks for a re-render. While hidden the component renders
 * nothing, so the components in ChildContent are disposed on close and created anew on each
 * opening.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GarreMex.Pages.Several;

/// <summary>
/// A Bootstrap modal drawn with markup alone: Open() shows it and Close() hides it.
/// </summary>
public class ModalDialog : ComponentBase
{
    [Parameter] public string Title { get; set; } = string.Empty;
    [Parameter] public RenderFragment? ChildContent { get; set; }

    private bool Visible { get; set; }

    public void Open()
    {
        Visible = true;
        // Open and Close are plain methods called by a parent, not Blazor event handlers, so they
        // must request the re-render themselves.
        StateHasChanged();
    }

    public void Close()
    {
        Visible = false;
        StateHasChanged();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (!Visible)
        {
            return;
        }

        builder.OpenElement(0, "div");
        // The show and d-block classes make the modal visible without Bootstrap's script, and the
        // translucent background draws the dimmed backdrop.
        builder.AddAttribute(1, "class", "modal fade show d-block");
        builder.AddAttribute(2, "style", "background-color:rgba(0,0,0,.5)");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "modal-dialog modal-lg");
        builder.OpenElement(5, "div");
        builder.AddAttribute(6, "class", "modal-content");
        builder.OpenElement(7, "div");
        builder.AddAttribute(8, "class", "modal-header");
        builder.OpenElement(9, "h5");
        builder.AddAttribute(10, "class", "modal-title");
        builder.AddContent(11, Title);
        builder.CloseElement();
        builder.OpenElement(12, "button");
        builder.AddAttribute(13, "type", "button");
        builder.AddAttribute(14, "class", "btn-close");
        // Only the close button hides the dialog from inside; clicks on the backdrop do nothing.
        builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(16, "div");
        builder.AddAttribute(17, "class", "modal-body");
        builder.AddContent(18, ChildContent);
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}
