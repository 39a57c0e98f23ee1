/*
 * Drives login, logout and the user list through Browser on the test's database, which holds a
 * seeded active administrator of company 1 under AdminCpf. Users are seeded through IUserService
 * and then shown by a reload. One test changes the database over a direct SQLite connection. A
 * login survives reloads through the shared localStorage dictionary, and clearing that dictionary
 * makes the next Open log in afresh.
 */
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace GarreMex.Tests;

public sealed class UserTests : PortalTest
{
    /// <summary>
    /// Resolved from the browser's container, so it writes to the same database file the page
    /// reads.
    /// </summary>
    private static IUserService Users(Browser browser) => browser.Services.GetRequiredService<IUserService>();

    [Fact]
    public async Task LoginAcceptsTheSeededCpfAndRefusesAnEmptyOrUnknownOne()
    {
        Browser browser = await Open("/", cpf: null);
        // An empty CPF gives the first alert and an unknown CPF the second; no nav renders while
        // logged out.
        await browser.Click("Entrar");
        await browser.Login("999.999.999-99");
        Assert.Equal(new[] { "Informe o CPF", "CPF não encontrado" }, browser.Alerts);
        Assert.Empty(browser.App.FindAll("nav"));

        // The bare digits log in just like the formatted AdminCpf.
        await browser.Login("11144477735");
        browser.App.WaitForAssertion(() => Assert.Contains("Administrador", browser.App.Find("nav").TextContent));
        // After login, the home page draws its chart canvas.
        browser.App.WaitForElement("canvas");
    }

    [Fact]
    public async Task AnInactiveUserCannotLogIn()
    {
        Browser browser = await Open("/", cpf: null);
        using (SqliteConnection connection = new($"Data Source={Database}"))
        {
            connection.Open();
            // Deactivates every user, the administrator included, after the page has loaded but
            // before the login.
            new SqliteCommand("UPDATE users SET Active = 0", connection).ExecuteNonQuery();
        }
        await browser.Login(AdminCpf);
        Assert.Equal(new[] { "CPF não encontrado" }, browser.Alerts);
    }

    [Fact]
    public async Task AReloadKeepsTheUserLoggedIn()
    {
        // Logs in and leaves the login in the shared storage.
        await Open("/user/list");

        // The reload shows the nav and the list without a new login.
        Browser reloaded = await Open("/user/list", cpf: null);
        reloaded.App.WaitForAssertion(() => Assert.Contains("Administrador", reloaded.App.Find("nav").TextContent));
        reloaded.Row("111.444.777-35");
    }

    [Fact]
    public async Task LogoutShowsTheLoginFormAgain()
    {
        Browser browser = await Open("/user/list");
        await browser.Click("Sair");
        browser.App.WaitForElement("#login-cpf");

        // A reload after logout still shows the login form, so logging out also removed the stored
        // login.
        Browser reloaded = await Open("/user/list", cpf: null);
        reloaded.App.WaitForElement("#login-cpf");
        Assert.Empty(reloaded.App.FindAll("table"));
    }

    [Fact]
    public async Task TheListShowsTheCompanysUsersOrderedByName()
    {
        Browser browser = await Open("/user/list");
        await Users(browser).Save(new User { CompanyId = 1, Name = "Zuleica", Cpf = "52998224725" });
        await Users(browser).Save(new User { CompanyId = 1, Name = "Bruno", Cpf = "39053344705" });
        // Company 2's user is left out of the list, which leaves the administrator plus two users,
        // 3 rows.
        await Users(browser).Save(new User { CompanyId = 2, Name = "Outra Empresa", Cpf = "12345678909" });

        browser = await Open("/user/list", cpf: null);
        browser.Row("Zuleica");
        List<string> rows = browser.Rows;
        Assert.Equal(3, rows.Count);
        // Sorted by name, the administrator comes first with id 1; the CPF is shown formatted, and
        // a new user shows Não|Sim and today's date.
        Assert.Contains("1|Administrador|111.444.777-35|Sim|Sim|", rows[0]);
        Assert.Contains("|Bruno|390.533.447-05|Não|Sim|" + DateTime.Now.ToString("dd/MM/yyyy"), rows[1]);
        Assert.Contains("Zuleica", rows[2]);
    }

    [Fact]
    public async Task AddingAUserChecksTheFormAndTheNewUserCanLogIn()
    {
        Browser browser = await Open("/user/list");
        browser.Row("Administrador");
        await browser.Click("Adicionar");
        // An empty name, a CPF with only 10 digits and a blank CPF give the three alerts in that
        // order.
        await browser.Click("Salvar");
        await browser.Type("Name", "Maria Souza");
        await browser.Type("cpf", "529.982.247-2");
        await browser.Click("Salvar");
        await browser.Type("cpf", " ");
        await browser.Click("Salvar");
        Assert.Equal(new[] { "Informe o nome do funcionário", "O CPF é obrigatório e deve possuir 11 números inteiros", "Informe o CPF" }, browser.Alerts);

        await browser.Type("cpf", "529.982.247-25");
        await browser.Click("Salvar");
        Assert.Empty(browser.App.FindAll(".modal"));
        Assert.Contains("Maria Souza|529.982.247-25|Não|Sim", browser.Rows[1]);
        // The CPF is stored without its formatting.
        Assert.Equal("52998224725", (await Users(browser).GetAll(1)).Single(u => u.Name == "Maria Souza").Cpf);

        // Clearing storage drops the administrator's login, so this Open logs in as the new user.
        LocalStorage.Clear();
        Browser newUser = await Open("/", "52998224725");
        newUser.App.WaitForAssertion(() => Assert.Contains("Maria Souza", newUser.App.Find("nav").TextContent));
    }

    [Fact]
    public async Task EditingAUserSavesTheChangedName()
    {
        Browser browser = await Open("/user/list");
        await Users(browser).Save(new User { CompanyId = 1, Name = "Maria Souza", Cpf = "52998224725" });
        browser = await Open("/user/list", cpf: null);

        // The first button in the .btn-secondary element's parent opens the edit form.
        await browser.Click("", browser.Row("Maria Souza").QuerySelector(".btn-secondary")!.ParentElement);
        await browser.Type("Name", "Nome Cancelado");
        // Cancelling throws away the typed name.
        await browser.Click("Cancelar");
        Assert.Contains(browser.Rows, r => r.Contains("Maria Souza"));

        await browser.Click("", browser.Row("Maria Souza").QuerySelector(".btn-secondary")!.ParentElement);
        Assert.Equal("Maria Souza", browser.App.Find("#Name").GetAttribute("value"));
        await browser.Type("Name", "Maria Silva");
        await browser.Click("Salvar");

        browser.Row("Maria Silva|529.982.247-25");
        // The edit replaces the row rather than adding a new one.
        Assert.DoesNotContain(browser.Rows, r => r.Contains("Souza"));
    }

    [Fact]
    public async Task DeletingAUserAsksFirst()
    {
        Browser browser = await Open("/user/list");
        await Users(browser).Save(new User { CompanyId = 1, Name = "Maria Souza", Cpf = "52998224725" });
        browser = await Open("/user/list", cpf: null);

        browser.Confirm(false);
        await browser.Click("", browser.Row("Maria Souza").QuerySelector(".btn-danger")!.ParentElement);
        // Declining keeps both the administrator and the seeded user.
        Assert.Equal(2, browser.Rows.Count);

        browser.Confirm(true);
        await browser.Click("", browser.Row("Maria Souza").QuerySelector(".btn-danger")!.ParentElement);
        Assert.Equal(new[] { "Funcionário deletado com sucesso" }, browser.Alerts);
        Assert.Single(browser.Rows);

        browser = await Open("/user/list", cpf: null);
        browser.Row("Administrador");
        Assert.Single(browser.Rows);
    }
}
