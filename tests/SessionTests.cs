/*
 * Starts the messaging API program in process on a loopback port the OS picks, sharing the test's
 * SQLite file, and points every later Browser at its address. Tests seed sessions through
 * ISessionService inside a logged-in Browser, then open a fresh Browser without logging in; the
 * login kept in the shared localStorage lets that reload show the seeded data. An HttpClient plays
 * the phone's side by calling the API's connect and send endpoints directly. Assertions read table
 * rows, recorded alerts and the arguments passed to the doughnut chart's initializer.
 */
using System.Net.Http.Json;
using System.Text.Json;
using BlazorBootstrap;
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;

namespace GarreMex.Tests;

/// <summary>
/// The sessions page and the home chart, with the messaging API stand-in on a loopback port.
/// </summary>
public sealed class SessionTests : PortalTest, IAsyncLifetime
{
    /// <summary>
    /// Set in InitializeAsync, which xUnit runs before each test on this instance.
    /// </summary>
    private WebApplication api = null!;
    private readonly HttpClient phone = new();

    public async Task InitializeAsync()
    {
        // Port 0 makes the OS choose a free port, and the same database file lets the API and the
        // portal see each other's sessions.
        api = global::MessagingApi.Program.Create(new[] { "--urls=http://127.0.0.1:0", $"--ConnectionStrings:Default=Data Source={Database}" });
        await api.StartAsync();
        // Must be set before any Open, so that every Browser is configured with the address
        // actually bound.
        MessagingApi = api.Urls.First();
    }

    public async Task DisposeAsync() => await api.DisposeAsync();

    // Adds a session of company 1 straight through the service and gives back its API id.
    private static async Task<string> AddSession(Browser browser, string ddd, string number, uint companyId = 1)
    {
        ISessionService sessions = browser.Services.GetRequiredService<ISessionService>();
        await sessions.Insert(new Session { CompanyId = companyId, Ddd = ddd, Number = number });
        // The session is found again by number among its company's sessions to read the ApiId it
        // was given; Single throws if that number appears twice.
        return (await sessions.GetAll(companyId)).Single(s => s.Number == number).ApiId;
    }

    // What the phone does with the QR code.
    private Task Connect(string apiId) => phone.GetAsync($"{MessagingApi}/api/sessao/conectar/{apiId}");

    /// <summary>
    /// Sends a fixed message through the session, as the phone would, so it counts toward that
    /// session's messages.
    /// </summary>
    private Task Send(string apiId) =>
        phone.PostAsJsonAsync($"{MessagingApi}/api/cliente/enviarMensagem/{apiId}", new { ddd = "11", numero = "999998888", texto = "Olá" });

    [Fact]
    public async Task TheListShowsTheCompanysSessionsOrderedByNumber()
    {
        // This first load logs in as the administrator and stores the login, and its services are
        // used only to seed the database.
        Browser browser = await Open("/session/list");
        string apiId = await AddSession(browser, "21", "987654321");
        await AddSession(browser, "11", "912345678");
        await AddSession(browser, "31", "900000000", companyId: 2);

        // A reload reads the new sessions fresh, and no CPF is needed because the stored login is
        // reused.
        browser = await Open("/session/list", cpf: null);
        browser.Row("98765-4321");
        List<string> rows = browser.Rows;
        Assert.Equal(2, rows.Count);
        // Sorted by number, the 912345678 session comes first even though it was added second, and
        // company 2's session is left out, so there are 2 rows.
        Assert.Contains("|(11) 91234-5678|0|0|" + DateTime.Now.ToString("dd/MM/yyyy"), rows[0]);
        Assert.Contains($"|{apiId}|(21) 98765-4321|0|0|", rows[1]);
        Assert.Contains("Não Conectado", rows[1]);
    }

    [Fact]
    public async Task AddingASessionChecksTheFormAndListsItNotConnected()
    {
        Browser browser = await Open("/session/list");
        browser.App.WaitForElement("table");
        // The first save lacks the DDD, the second has a non-numeric DDD and the third has an
        // 8-digit number, which gives the three alerts in that order.
        await browser.Click("Adicionar");
        await browser.Type("Number", "912345678");
        await browser.Click("Salvar");
        await browser.Type("Ddd", "1a");
        await browser.Click("Salvar");
        await browser.Type("Ddd", "11");
        await browser.Type("Number", "12345678");
        await browser.Click("Salvar");
        Assert.Equal(new[] { "Informe o DDD com dois dígitos", "Informe o DDD com um número entre 11 e 99", "Informe um número de celular sem caracteres especiais com 9 dígitos" }, browser.Alerts);

        await browser.Type("Number", "912345678");
        await browser.Click("Salvar");
        // A valid save closes the modal.
        Assert.Empty(browser.App.FindAll(".modal"));
        // A new session gets a 32-character lowercase hex API id and starts as not connected.
        Assert.Matches(@"^\d+\|[0-9a-f]{32}\|\(11\) 91234-5678\|0\|0\|.*\|Não Conectado", browser.Rows.Single());

        await browser.Click("Adicionar");
        await browser.Type("Ddd", "21");
        await browser.Type("Number", "987654321");
        await browser.Click("Salvar");
        // The third cell is the formatted phone, in number order.
        Assert.Equal(new[] { "(11) 91234-5678", "(21) 98765-4321" }, browser.Rows.Select(r => r.Split('|')[2]));
    }

    [Fact]
    public async Task TheQrCodeConnectsTheSession()
    {
        Browser browser = await Open("/session/list");
        string apiId = await AddSession(browser, "11", "912345678");
        // This one is connected only after the reload below has rendered it, so its row still
        // reads as not connected.
        string connectedMeanwhile = await AddSession(browser, "21", "987654321");
        browser = await Open("/session/list", cpf: null);

        await browser.Click("Não Conectado", browser.Row("91234-5678"));
        Assert.StartsWith("data:image/png;base64,iVBOR", browser.App.Find(".modal img").GetAttribute("src"));
        await Connect(apiId);
        // Closing the QR modal refreshes the list, and the connected row then offers Enviar.
        await browser.Click("Fechar");
        browser.Row("91234-5678|0|0|");
        Assert.Matches(@"(?s)\|Conectado.*\|Enviar", browser.Rows[0]);

        await Connect(connectedMeanwhile);
        await browser.Click("Não Conectado", browser.Row("98765-4321"));
        // The stale button makes the portal ask the API, which reports the session as already
        // connected.
        Assert.Equal(new[] { "Sessão já conectada" }, browser.Alerts);

        // With the API stopped, the next attempt fails, the error becomes the second alert, and no
        // modal opens.
        await api.StopAsync();
        await browser.Click("Não Conectado", browser.Row("98765-4321"));
        Assert.Contains("Connection refused", browser.Alerts[1]);
        Assert.Empty(browser.App.FindAll(".modal"));
    }

    [Fact]
    public async Task SendingAMessageCountsItForTheMonth()
    {
        Browser browser = await Open("/session/list");
        string apiId = await AddSession(browser, "11", "912345678");
        await Connect(apiId);
        browser = await Open("/session/list", cpf: null);

        await browser.Click("Enviar", browser.Row("91234-5678"));
        await browser.Type("Ddd", "11");
        await browser.Type("Number", "999998888");
        await browser.Type("Mensagem", "Olá");
        // Scoped to the modal so that the row's own Enviar button is not clicked again.
        await browser.Click("Enviar", browser.App.Find(".modal"));
        Assert.Equal(new[] { "Mensagem enviada com sucesso" }, browser.Alerts);

        browser = await Open("/session/list", cpf: null);
        // After a reload, the fifth cell shows the one message sent.
        browser.Row("|(11) 91234-5678|0|1|");
    }

    [Fact]
    public async Task DeletingASessionAsksFirst()
    {
        Browser browser = await Open("/session/list");
        await AddSession(browser, "11", "912345678");
        browser = await Open("/session/list", cpf: null);

        // The answer is set before the click; the empty text picks the first button inside the
        // .btn-danger element's parent.
        browser.Confirm(false);
        await browser.Click("", browser.Row("91234-5678").QuerySelector(".btn-danger")!.ParentElement);
        Assert.Single(browser.Rows);

        browser.Confirm(true);
        await browser.Click("", browser.Row("91234-5678").QuerySelector(".btn-danger")!.ParentElement);
        Assert.Equal(new[] { "Sessão deletada com sucesso" }, browser.Alerts);
        Assert.Empty(browser.Rows);

        browser = await Open("/session/list", cpf: null);
        browser.App.WaitForElement("table");
        // A reload shows that the deletion reached the database.
        Assert.Empty(browser.Rows);
    }

    [Fact]
    public async Task TheHomePageDrawsTheMonthsMessagesPerSession()
    {
        Browser browser = await Open("/");
        // Waits for the first page to finish rendering its chart before the data is seeded.
        browser.App.WaitForAssertion(() => browser.JSInterop.VerifyInvoke("blazorBootstrap.doughnutChart.initialize"));

        string first = await AddSession(browser, "11", "912345678");
        string second = await AddSession(browser, "21", "987654321");
        await Connect(first);
        await Connect(second);
        // Gives the first session two messages and the second session one, so the expected data
        // reads 2 and 1.
        await Send(first);
        await Send(first);
        await Send(second);

        browser = await Open("/", cpf: null);
        browser.App.WaitForAssertion(() => browser.JSInterop.VerifyInvoke("blazorBootstrap.doughnutChart.initialize"));
        // The reload initializes the chart once; its second argument is the chart data and its
        // third the options.
        object?[] arguments = browser.JSInterop.Invocations["blazorBootstrap.doughnutChart.initialize"].Single().Arguments.ToArray();
        JsonSerializerOptions web = new(JsonSerializerDefaults.Web);
        string[] colors = ColorUtility.CategoricalTwelveColors;
        // Both sides are serialized with web defaults, so the anonymous object matches the chart
        // data's camel-cased JSON; labels carry no hyphen, and the colors are the palette's first
        // two, taken in session order.
        Assert.Equal(JsonSerializer.Serialize(new
        {
            labels = new[] { "(11) 912345678", "(21) 987654321" },
            datasets = new[] { new { data = new[] { 2.0, 1.0 }, backgroundColor = new[] { colors[0], colors[1] } } }
        }, web), JsonSerializer.Serialize(arguments[1], web));
        DoughnutChartOptions options = (DoughnutChartOptions)arguments[2]!;
        Assert.Equal("Mensagens enviadas no mês corrente", options.Plugins.Title.Text);
        Assert.True(options.Plugins.Title.Display && options.Plugins.Legend.Display);
    }
}
