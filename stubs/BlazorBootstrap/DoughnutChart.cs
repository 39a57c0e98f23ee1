// Stand-in for the Blazor.Bootstrap component library: only the members this project calls.
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.JSInterop;

namespace BlazorBootstrap;

/// <summary>
/// A canvas that InitializeAsync hands to chart.js, through wwwroot/blazor.bootstrap.js, as a doughnut.
/// </summary>
public class DoughnutChart : ComponentBase
{
    [Inject] private IJSRuntime JSRuntime { get; set; } = null!;

    private readonly string id = "chart-" + Guid.NewGuid().ToString("N");

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "canvas");
        builder.AddAttribute(1, "id", id);
        builder.CloseElement();
    }

    public async Task InitializeAsync(ChartData chartData, DoughnutChartOptions chartOptions)
    {
        // The datasets go as objects, so that each is written with the members of its own type.
        await JSRuntime.InvokeVoidAsync("blazorBootstrap.doughnutChart.initialize", id,
            new { chartData.Labels, Datasets = chartData.Datasets?.Cast<object>() }, chartOptions);
    }
}

public class ChartData
{
    public List<string>? Labels { get; set; }
    public List<IChartDataset>? Datasets { get; set; }
}

public interface IChartDataset
{
}

public class DoughnutChartDataset : IChartDataset
{
    public List<double?>? Data { get; set; }
    public List<string>? BackgroundColor { get; set; }
}

public class DoughnutChartOptions
{
    public bool Responsive { get; set; }
    public ChartPlugins Plugins { get; set; } = new();
}

public class ChartPlugins
{
    public ChartPluginsTitle Title { get; set; } = new();
    public ChartPluginsLegend Legend { get; set; } = new();
}

public class ChartPluginsTitle
{
    public string? Text { get; set; }
    public bool Display { get; set; }
}

public class ChartPluginsLegend
{
    public bool Display { get; set; }
}

public static class ColorUtility
{
    public static readonly string[] CategoricalTwelveColors =
    {
        "#1f6feb", "#e8590c", "#2f9e44", "#c2255c", "#7048e8", "#f08c00",
        "#0c8599", "#e03131", "#5c940d", "#862e9c", "#364fc7", "#868e96"
    };
}
