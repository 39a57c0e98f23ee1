// Stand-in for the Blazor.Bootstrap component library: only the members this project calls.
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap;

public enum IconName { PlusCircle, PlusCircleFill, PencilFill, Trash }

/// <summary>
/// A bootstrap-icons icon: PlusCircleFill is drawn as "bi bi-plus-circle-fill".
/// </summary>
public class Icon : ComponentBase
{
    [Parameter] public IconName Name { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "i");
        builder.AddAttribute(1, "class", "bi bi-" + Regex.Replace(Name.ToString(), "(?<!^)[A-Z]", "-$0").ToLowerInvariant());
        builder.CloseElement();
    }
}

public class Spinner : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<div class=\"spinner-border\" role=\"status\"></div>");
    }
}
