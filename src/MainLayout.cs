/*
 * Lays out every routed page and gates it behind a CPF login. OnParametersSetAsync awaits the
 * cascaded authentication state, and nothing is drawn until it has. An unauthenticated user gets
 * the CPF field and an Entrar button, whose Login hands the CPF to CustomAuthStateProvider. An
 * authenticated user gets the nav bar with their name, a Sair button wired to LogoutAsync, and the
 * page body. A new authentication state reaches the layout as a new cascaded task, which runs
 * OnParametersSetAsync again.
 */
using System.Security.Claims;
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using GarreMex.Application.InputModels;
using GarreMex.Authentication;

namespace GarreMex;

/// <summary>
/// Shows the login form while nobody is logged in; otherwise the nav bar, the logged user's name
/// with "Sair", and the page.
/// </summary>
public class MainLayout : LayoutComponentBase
{
    [Inject] private IJSRuntime jsRuntime { get; set; } = null!;
    [Inject] private CustomAuthStateProvider authStateProvider { get; set; } = null!;
    [CascadingParameter] private Task<AuthenticationState> AuthenticationState { get; set; } = null!;

    private ClaimsPrincipal? LoggedUser { get; set; }
    private string Cpf { get; set; } = string.Empty;

    protected override async Task OnParametersSetAsync()
    {
        LoggedUser = (await AuthenticationState).User;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // LoggedUser stays null until the first state has been awaited, so the first render is
        // empty rather than the login form.
        if (LoggedUser == null)
        {
            return;
        }

        if (LoggedUser.Identity?.IsAuthenticated != true)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container mt-5");
            builder.AddAttribute(2, "style", "max-width:400px");
            builder.AddMarkupContent(3, "<h3>Entrar</h3><label class=\"control-label\" for=\"login-cpf\">CPF</label>");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "text");
            builder.AddAttribute(6, "id", "login-cpf");
            builder.AddAttribute(7, "class", "form-control mb-3");
            // This is two-way binding written out by hand. The value attribute shows Cpf, and the
            // onchange binder writes the text back when the field loses focus, not on each
            // keystroke.
            builder.AddAttribute(8, "value", BindConverter.FormatValue(Cpf));
            builder.AddAttribute(9, "onchange", EventCallback.Factory.CreateBinder(this, value => Cpf = value, Cpf));
            // Tells the renderer that onchange updates value, so its diff keeps the browser's
            // edited text in step with Cpf.
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.OpenComponent<Button>(10);
            builder.AddComponentParameter(11, "Color", ButtonColor.Primary);
            // Button passes onclick on to its button element as an unmatched attribute.
            builder.AddComponentParameter(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Login));
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(content => content.AddContent(14, "Entrar")));
            builder.CloseComponent();
            builder.CloseElement();
            return;
        }

        // The sequence numbers of this branch start at 20, so they never overlap those of the
        // login branch.
        builder.OpenElement(20, "nav");
        builder.AddAttribute(21, "class", "navbar navbar-expand navbar-dark bg-dark px-3");
        builder.AddMarkupContent(22, "<a class=\"navbar-brand\" href=\"/\"><img src=\"logo.png\" width=\"30\" height=\"30\"></a>" +
            "<ul class=\"navbar-nav me-auto\"><li class=\"nav-item\"><a class=\"nav-link\" href=\"/\">Início</a></li>" +
            "<li class=\"nav-item\"><a class=\"nav-link\" href=\"/user/list\">Usuários</a></li>" +
            "<li class=\"nav-item\"><a class=\"nav-link\" href=\"/session/list\">Sessões</a></li></ul>");
        builder.OpenElement(23, "span");
        builder.AddAttribute(24, "class", "navbar-text me-3");
        builder.AddContent(25, LoggedUser.Identity.Name);
        builder.CloseElement();
        builder.OpenComponent<Button>(26);
        builder.AddComponentParameter(27, "Color", ButtonColor.Secondary);
        // LogoutAsync is given as a method group, so a click on Sair calls the provider directly.
        builder.AddComponentParameter(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, authStateProvider.LogoutAsync));
        builder.AddComponentParameter(29, "ChildContent", (RenderFragment)(content => content.AddContent(30, "Sair")));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(31, "main");
        builder.AddAttribute(32, "class", "container-fluid p-3");
        builder.AddContent(33, Body);
        builder.CloseElement();
    }

    private async Task Login()
    {
        // Text that is empty or only white space is stopped here and never reaches the database.
        if (string.IsNullOrWhiteSpace(Cpf))
        {
            await jsRuntime.InvokeVoidAsync("alert", "Informe o CPF");
            return;
        }

        // The raw text is passed on, and UserService strips its punctuation before the lookup.
        await authStateProvider.LoginAsync(new LoginUser { Cpf = Cpf });

        // A UserId of 0 on CurrentUser is read as no match, the same value UserService.Login gives
        // when no active user has that CPF.
        if (authStateProvider.CurrentUser.UserId == 0)
        {
            await jsRuntime.InvokeVoidAsync("alert", "CPF não encontrado");
        }
    }
}
