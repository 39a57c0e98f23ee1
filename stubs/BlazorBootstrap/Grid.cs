// Stand-in for the Blazor.Bootstrap component library: only the members this project calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BlazorBootstrap;

public enum Unit { Px }

/// <summary>
/// A table with one row per item of Data. Its columns are rendered once in the header, where each
/// shows its HeaderText, and once per row, where each shows its ChildContent for that row's item.
/// </summary>
public class Grid<TItem> : ComponentBase
{
    [Parameter] public string? Class { get; set; }
    [Parameter] public IEnumerable<TItem>? Data { get; set; }
    [Parameter] public bool FixedHeader { get; set; }
    [Parameter] public float Height { get; set; }
    [Parameter] public bool Responsive { get; set; }
    [Parameter] public Unit Unit { get; set; }
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", Responsive ? "table-responsive" : null);
        builder.AddAttribute(2, "style", Height > 0 ? $"max-height:{Height}{Unit.ToString().ToLowerInvariant()}" : null);
        builder.OpenElement(3, "table");
        builder.AddAttribute(4, "class", Class);
        builder.OpenElement(5, "thead");
        builder.AddAttribute(6, "style", FixedHeader ? "position:sticky;top:0" : null);
        builder.OpenElement(7, "tr");
        builder.OpenComponent<CascadingValue<bool>>(8);
        builder.AddComponentParameter(9, "Name", "GridHeader");
        builder.AddComponentParameter(10, "Value", true);
        builder.AddComponentParameter(11, "ChildContent", ChildContent);
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();
        builder.OpenElement(12, "tbody");
        foreach (TItem item in Data ?? Enumerable.Empty<TItem>())
        {
            builder.OpenElement(13, "tr");
            builder.OpenComponent<CascadingValue<TItem>>(14);
            builder.AddComponentParameter(15, "Name", "GridItem");
            builder.AddComponentParameter(16, "Value", item);
            builder.AddComponentParameter(17, "ChildContent", ChildContent);
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
    }
}

public class GridColumns : ComponentBase
{
    [Parameter] public RenderFragment? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddContent(0, ChildContent);
    }
}

public class GridColumn<TItem> : ComponentBase
{
    [CascadingParameter(Name = "GridHeader")] private bool Header { get; set; }
    [CascadingParameter(Name = "GridItem")] private TItem Item { get; set; } = default!;

    [Parameter] public string? HeaderText { get; set; }
    /// <summary>
    /// PropertyName is never read in this stub. In Blazor.Bootstrap it names the item property that
    /// the column's sorting and filtering work on.
    /// </summary>
    [Parameter] public string? PropertyName { get; set; }
    [Parameter] public RenderFragment<TItem>? ChildContent { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, Header ? "th" : "td");
        if (Header)
        {
            builder.AddContent(1, HeaderText);
        }
        else
        {
            builder.AddContent(2, ChildContent?.Invoke(Item));
        }
        builder.CloseElement();
    }
}
