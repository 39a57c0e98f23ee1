namespace GarreMex.Tests;

/// <summary>
/// A test's own SQLite file and browser storage; each Open is a page load on them.
/// </summary>
public abstract class PortalTest : IDisposable
{
    protected const string AdminCpf = "111.444.777-35";

    protected readonly string Database = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".db");
    protected readonly Dictionary<string, string> LocalStorage = new();
    protected string MessagingApi { get; set; } = "http://127.0.0.1:9";
    private readonly List<Browser> browsers = new();

    // Loads uri and, when cpf is given, logs in on the login form with it.
    protected async Task<Browser> Open(string uri, string? cpf = AdminCpf)
    {
        Browser browser = new(Database, LocalStorage, MessagingApi);
        browsers.Add(browser);
        browser.Open(uri);
        if (cpf != null)
        {
            await browser.Login(cpf);
        }
        return browser;
    }

    public virtual void Dispose()
    {
        browsers.ForEach(b => b.Dispose());
        File.Delete(Database);
    }
}
