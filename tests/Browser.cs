/*
 * Builds a bUnit render context that wires the portal's own services to a given SQLite file and
 * messaging API address, creates the database, and renders the router. JS interop calls to
 * localStorage are answered from a dictionary the caller owns, so a login saved by one instance is
 * read back by the next instance built on the same dictionary. Helpers drive the rendered markup
 * by element id or button text and read table rows as pipe-joined cell texts. Alerts and confirms
 * go through bUnit's recorded JS interop.
 */
using AngleSharp.Dom;
using Bunit;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.JSInterop.Infrastructure;

namespace GarreMex.Tests;

/// <summary>
/// One page load of the portal: the app's own services and router on a SQLite file, with the
/// browser's localStorage kept in a dictionary that outlives the page, so a new Browser on the same
/// file and storage is a reload.
/// </summary>
public sealed class Browser : BunitContext
{
    /// <summary>
    /// Static so every instance shares one key set: ProtectedLocalStorage encrypts what it stores,
    /// and a reload's new instance must be able to unprotect values written by the previous one.
    /// </summary>
    private static readonly IDataProtectionProvider DataProtection = new EphemeralDataProtectionProvider();

    public IRenderedComponent<Routes> App { get; }

    public Browser(string database, Dictionary<string, string> localStorage, string messagingApi)
    {
        // Bounds every WaitForState, WaitForAssertion and WaitForElement call the tests make on
        // this context.
        DefaultWaitTimeout = TimeSpan.FromSeconds(10);
        IConfiguration configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?>
        {
            ["ConnectionStrings:Default"] = $"Data Source={database}",
            ["MessagingApi"] = messagingApi
        }).Build();
        Services.AddSingleton(configuration);
        Services.AddSingleton(DataProtection);
        Services.AddScoped<ProtectedLocalStorage>();
        // The configuration and storage registrations come first, and all services are registered
        // before Render resolves any of them.
        Program.AddPortalServices(Services);
        Program.CreateDatabase(configuration);

        // Loose mode lets calls with no handler, such as alert, return a default instead of
        // throwing, while still recording them for Alerts.
        JSInterop.Mode = JSRuntimeMode.Loose;
        // getItem needs a string result; setItem and removeItem are void calls, so they use the
        // void result type.
        JSInterop.AddInvocationHandler(new LocalStorage<string>(localStorage, "getItem"));
        JSInterop.AddInvocationHandler(new LocalStorage<IJSVoidResult>(localStorage, "setItem"));
        JSInterop.AddInvocationHandler(new LocalStorage<IJSVoidResult>(localStorage, "removeItem"));
        App = Render<Routes>();
    }

    /// <summary>
    /// Every alert raised since this page load, in call order, read as its first argument.
    /// </summary>
    public List<string> Alerts => JSInterop.Invocations["alert"].Select(i => (string)i.Arguments[0]!).ToList();

    /// <summary>
    /// Must run before the click that raises the confirm; whatever the confirm's argument, the
    /// dialog answers with the given value.
    /// </summary>
    public void Confirm(bool answer) => JSInterop.Setup<bool>("confirm", _ => true).SetResult(answer);

    public void Open(string uri) => Services.GetRequiredService<NavigationManager>().NavigateTo(uri);

    /// <summary>
    /// Fires a change event rather than an input event, on the element whose id is given.
    /// </summary>
    public Task Type(string id, string value) => App.Find("#" + id).ChangeAsync(new ChangeEventArgs { Value = value });

    /// <summary>
    /// Picks the first button whose text contains text, searching only within when it is given, so
    /// an empty text picks the first button there; First throws when none matches.
    /// </summary>
    public Task Click(string text, IElement? within = null) =>
        (within?.QuerySelectorAll("button") ?? App.FindAll("button")).First(b => b.TextContent.Contains(text)).ClickAsync(new MouseEventArgs());

    public async Task Login(string cpf)
    {
        await Type("login-cpf", cpf);
        await Click("Entrar");
    }

    // The table's rows, each as its cells' texts joined by "|".
    public List<string> Rows => App.FindAll("tbody tr").Select(Cells).ToList();

    // Waits for the table row that holds text.
    public IElement Row(string text)
    {
        // Polls through re-renders until a matching row shows up, then returns the row element
        // itself rather than its joined text.
        App.WaitForState(() => Rows.Any(r => r.Contains(text)));
        return App.FindAll("tbody tr").First(r => Cells(r).Contains(text));
    }

    /// <summary>
    /// Each cell's text is trimmed, so row strings hold no stray whitespace around the pipes.
    /// </summary>
    private static string Cells(IElement row) => string.Join("|", row.QuerySelectorAll("td").Select(td => td.TextContent.Trim()));

    /// <summary>
    /// Answers only invocations whose identifier is the localStorage method given, reading and
    /// writing the shared dictionary.
    /// </summary>
    private sealed class LocalStorage<TResult>(Dictionary<string, string> items, string method)
        : JSRuntimeInvocationHandlerBase<TResult>(invocation => invocation.Identifier == "localStorage." + method, false)
    {
        /// <summary>
        /// setItem and removeItem return nothing to the caller.
        /// </summary>
        public override bool IsVoidResultHandler => method != "getItem";

        protected override Task<TResult> HandleAsync(JSRuntimeInvocation invocation)
        {
            string key = (string)invocation.Arguments[0]!;
            if (method == "setItem")
            {
                items[key] = (string)invocation.Arguments[1]!;
            }
            if (method == "removeItem")
            {
                items.Remove(key);
            }
            // Returns the key's value after the change; a missing key gives default, and for the
            // void handlers a string never matches the void result type, so they also give
            // default.
            return Task.FromResult(items.GetValueOrDefault(key) is TResult value ? value : default!);
        }
    }
}
