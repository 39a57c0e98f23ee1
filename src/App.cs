/*
 * Renders the whole HTML page as a component: a static head with metadata and stylesheets around a
 * HeadOutlet, then a body holding Routes and the script tags. HeadOutlet and Routes share one
 * server-interactive render mode, so everything below them runs over the server circuit. The
 * markup around them stays static.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace GarreMex;

/// <summary>
/// The HTML document. The head outlet and the router run interactively on the server without
/// prerendering, because the auth provider and the pages use JS interop while they initialise.
/// </summary>
public class App : ComponentBase
{
    private static readonly IComponentRenderMode RenderMode = new InteractiveServerRenderMode(prerender: false);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<!DOCTYPE html>\n");
        builder.OpenElement(1, "html");
        builder.AddAttribute(2, "lang", "pt-BR");
        builder.OpenElement(3, "head");
        // The lib/ paths are served from the node_modules folder through the static file mapping
        // in Program.
        builder.AddMarkupContent(4, "<meta charset=\"utf-8\"><meta name=\"viewport\" content=\"width=device-width, initial-scale=1.0\"><base href=\"/\">" +
            "<title>GarreMex</title>" +
            "<link rel=\"stylesheet\" href=\"lib/bootstrap/dist/css/bootstrap.min.css\">" +
            "<link rel=\"stylesheet\" href=\"lib/bootstrap-icons/font/bootstrap-icons.min.css\">");
        builder.OpenComponent<HeadOutlet>(5);
        builder.AddComponentRenderMode(RenderMode);
        builder.CloseComponent();
        builder.CloseElement();
        builder.OpenElement(6, "body");
        builder.OpenComponent<Routes>(7);
        builder.AddComponentRenderMode(RenderMode);
        builder.CloseComponent();
        // chart.js is loaded ahead of blazor.bootstrap.js, which draws charts with it, and
        // blazor.web.js comes last.
        builder.AddMarkupContent(8, "<script src=\"lib/chart.js/dist/chart.umd.min.js\"></script>" +
            "<script src=\"_content/BlazorBootstrap/blazor.bootstrap.js\"></script>" +
            "<script src=\"_framework/blazor.web.js\"></script>");
        builder.CloseElement();
        builder.CloseElement();
    }
}
