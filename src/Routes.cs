/*
 * Matches each URL to a component in this assembly that has the corresponding [Route] attribute,
 * and renders it through RouteView inside MainLayout.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using RouteData = Microsoft.AspNetCore.Components.RouteData;

namespace GarreMex;

public class Routes : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<Router>(0);
        builder.AddComponentParameter(1, "AppAssembly", typeof(Routes).Assembly);
        builder.AddComponentParameter(2, "Found", (RenderFragment<RouteData>)(routeData => view =>
        {
            view.OpenComponent<RouteView>(3);
            view.AddComponentParameter(4, "RouteData", routeData);
            // DefaultLayout applies only to pages that do not declare their own [Layout].
            view.AddComponentParameter(5, "DefaultLayout", typeof(MainLayout));
            view.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
