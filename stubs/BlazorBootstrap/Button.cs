// Stand-in for the Blazor.Bootstrap component library: only the members this project calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap;

public enum ButtonColor { Primary, Secondary, Success, Danger }

/// <summary>
/// A Bootstrap button; attributes it does not know (onclick among them) go to the button element.
/// While Loading it is disabled and shows a small spinner.
/// </summary>
public class Button : ComponentBase
{
    [Parameter] public ButtonColor Color { get; set; }
    [Parameter] public bool Loading { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }
    [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object>? Attributes { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "button");
        builder.AddAttribute(1, "type", "button");
        builder.AddAttribute(2, "class", $"btn btn-{Color.ToString().ToLowerInvariant()} me-1");
        builder.AddAttribute(3, "disabled", Loading);
        builder.AddMultipleAttributes(4, Attributes);
        if (Loading)
        {
            builder.AddMarkupContent(5, "<span class=\"spinner-border spinner-border-sm\"></span> ");
        }
        builder.AddContent(6, ChildContent);
        builder.CloseElement();
    }
}
