/*
 * Starts the portal. It registers Razor components with server interactivity and the portal's
 * services, then builds the app. It runs schema.sql against the Default SQLite database before
 * serving. It then maps static assets, the npm packages under /lib, antiforgery and the App
 * component.
 */
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.FileProviders;
using GarreMex;
using GarreMex.Application.Interfaces;
using GarreMex.Application.Services;
using GarreMex.Authentication;
using GarreMex.LocalStorage;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddRazorComponents().AddInteractiveServerComponents();
Program.AddPortalServices(builder.Services);

var app = builder.Build();

// Runs before app.Run, so the tables exist before any request reaches a service.
Program.CreateDatabase(app.Configuration);

app.MapStaticAssets();
// The front-end packages that npm installs next to the project (bootstrap, bootstrap-icons, chart.js).
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "node_modules")),
    RequestPath = "/lib"
});
// MapRazorComponents needs the antiforgery middleware, which must sit between the static files and
// the endpoints.
app.UseAntiforgery();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

app.Run();

public partial class Program
{
    public static void AddPortalServices(IServiceCollection services)
    {
        // Supplies every component with the cascading Task<AuthenticationState> that MainLayout
        // reads.
        services.AddCascadingAuthenticationState();
        services.AddAuthorizationCore();
        services.AddScoped<BrowserStorageService>();
        services.AddScoped<IUtilService, UtilService>();
        services.AddScoped<IUserService, UserService>();
        services.AddScoped<ISessionService, SessionService>();
        // One CustomAuthStateProvider per circuit is registered under its own type and under
        // AuthenticationStateProvider, so MainLayout and the cascading state use the same
        // instance.
        services.AddScoped<CustomAuthStateProvider>();
        services.AddScoped<AuthenticationStateProvider>(provider => provider.GetRequiredService<CustomAuthStateProvider>());
    }

    // Runs schema.sql, which creates the tables when they are missing and seeds the first administrator.
    public static void CreateDatabase(IConfiguration configuration)
    {
        using SqliteConnection connection = new(configuration.GetConnectionString("Default"));
        connection.Open();
        using SqliteCommand command = connection.CreateCommand();
        // schema.sql is read from the build output folder, not from the content root.
        command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql"));
        // Microsoft.Data.Sqlite runs each statement in the text in turn.
        command.ExecuteNonQuery();
    }
}
