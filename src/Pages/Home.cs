/*
 * Serves the page at /. Once initialised, it takes the company from the User kept in protected
 * local storage and loads that company's sessions. It then draws one doughnut slice per session,
 * labelled with the DDD and number and sized by this month's message count.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;
using GarreMex.LocalStorage;
using GarreMex.Pages.Charts;

namespace GarreMex.Pages;

/// <summary>
/// The company's sessions as a doughnut of the messages each sent this month.
/// </summary>
[Route("/")]
public class Home : ComponentBase
{
    [Inject] private BrowserStorageService browserStorageService { get; set; } = null!;
    [Inject] private ISessionService sessionService { get; set; } = null!;

    private List<Session>? sessions { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.AddMarkupContent(0, "<h3>Início</h3>");

        // MyDoughnutChart reads DataIn when it initialises, so it is rendered once the data is there.
        if (sessions != null)
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "style", "max-width:500px");
            builder.OpenComponent<MyDoughnutChart>(3);
            builder.AddComponentParameter(4, "Title", "Mensagens enviadas no mês corrente");
            // Labels and DataIn are projected from the same list in the same order, so slice i
            // belongs to session i. For example, Ddd 11, Number 999990000 and 42 messages give the
            // label (11) 999990000 and the value 42.
            builder.AddComponentParameter(5, "Labels", sessions.Select(s => $"({s.Ddd}) {s.Number}").ToList());
            builder.AddComponentParameter(6, "DataIn", sessions.Select(s => (double?)s.QtdMessageCurrentMonth).ToList());
            builder.AddComponentParameter(7, "DisplayLegend", true);
            builder.CloseComponent();
            builder.CloseElement();
        }
    }

    protected override async Task OnInitializedAsync()
    {
        // The company comes from the User stored under the key "user".
        Domain.Entities.User? loggedUser = await browserStorageService.GetFromStorage<Domain.Entities.User>("user");
        // sessions stays null until this query returns, which keeps the chart out of the tree
        // until then.
        sessions = await sessionService.GetAll(loggedUser!.CompanyId);
    }
}
