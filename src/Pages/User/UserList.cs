/*
 * Lists the current company's users in a grid and lets the admin add, edit or delete them through
 * a modal form, with no markup file: the whole UI is built by hand in BuildRenderTree.
 * OnInitializedAsync reads the logged user from browser storage and loads that company's users;
 * until that finishes, users is null and only a spinner is drawn. The row and header buttons call
 * OpenModal, which fills the shared User working copy that the modal inputs bind to. AddEditUser
 * validates and saves that copy, and Delete confirms, deletes and updates the list. Each action
 * shows feedback through the browser's alert and confirm via JS interop.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;

using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;
using GarreMex.LocalStorage;
using GarreMex.Pages.Several;

namespace GarreMex.Pages.User;

/// <summary>
/// Routed component; the list, the edit form and the busy flags all live on this one instance for
/// as long as the page is open.
/// </summary>
[Route("/user/list")]
public class UserList : ComponentBase
{
    [Inject]
    private IJSRuntime jsRuntime { get; set; }

    [Inject]
    private BrowserStorageService browserStorageService {  get; set; }

    [Inject]
    private IUtilService utilService { get; set; }

    [Inject]
    private IUserService userService { get; set; }

    /// <summary>
    /// Working copy bound to the modal inputs. It is replaced on each OpenModal call and is never a
    /// row object from users, so typing in the form does not change the grid until a save reloads
    /// the list.
    /// </summary>
    private Domain.Entities.User User { get; set; } = new Domain.Entities.User();

    /// <summary>
    /// Null until OnInitializedAsync completes, and BuildRenderTree uses that null to choose the
    /// spinner over the grid.
    /// </summary>
    private List<Domain.Entities.User> users {  get; set; }

    /// <summary>
    /// Read from browser storage on init; its CompanyId scopes every GetAll call and is stamped
    /// onto each saved user.
    /// </summary>
    private Domain.Entities.User LoggedUser { get; set; } = new Domain.Entities.User();

    /// <summary>
    /// Filled by the reference capture on the grid component.
    /// </summary>
    private BlazorBootstrap.Grid<Domain.Entities.User> grid;

    private string SelectedOpt { get; set; } = "";

    /// <summary>
    /// Filled by the reference capture at the end of BuildRenderTree; OpenModal, Cancel and
    /// AddEditUser call Open and Close on it.
    /// </summary>
    private ModalDialog ModalDialog { get; set; }

    /// <summary>
    /// Drives the Loading state of the modal's Save button.
    /// </summary>
    private bool Adding { get; set; }

    /// <summary>
    /// A single flag passed as Loading to the delete button of every row, not tracked per user.
    /// </summary>
    private bool Deleting { get; set; }

    /// <summary>
    /// Hand-written render tree: each sequence number must stay a constant literal and unique in
    /// its method, because Blazor diffs successive renders by these numbers; renumbering or
    /// computing them would break diffing.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (users == null)
        {
            builder.OpenComponent<BlazorBootstrap.Spinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.AddMarkupContent(3, "<div class=\"col col-md-12\"><h3>Lista de Usuários</h3></div>\r\n\r\n        ");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-md-12 col-sm-12");
            builder.OpenComponent<BlazorBootstrap.Button>(6);
            builder.AddComponentParameter(7, "Color", BlazorBootstrap.ButtonColor.Primary);
            // An id of 0 tells OpenModal to start a blank user instead of copying an existing row.
            builder.AddComponentParameter(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenModal(0)));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent<BlazorBootstrap.Icon>(10);
                content.AddComponentParameter(11, "Name", BlazorBootstrap.IconName.PlusCircleFill);
                content.CloseComponent();
                content.AddContent(12, " Adicionar ");
            }));
            builder.CloseComponent();
            builder.CloseElement();

            builder.AddMarkupContent(13, "\r\n\r\n        ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md-12 col-sm-12");
            builder.AddMarkupContent(16, "<br>\r\n            ");
            // Grid is given the users list directly, so assigning a new list to users and
            // rendering again refreshes its rows.
            builder.OpenComponent<BlazorBootstrap.Grid<Domain.Entities.User>>(17);
            builder.AddComponentParameter(18, "Class", "table table-hover table-bordered");
            builder.AddComponentParameter(19, "Data", users);
            builder.AddComponentParameter(20, "FixedHeader", true);
            builder.AddComponentParameter(21, "Height", 800f);
            builder.AddComponentParameter(22, "Responsive", true);
            builder.AddComponentParameter(23, "Unit", BlazorBootstrap.Unit.Px);
            builder.AddAttribute(24, "ChildContent", (RenderFragment)(gridContent =>
            {
                gridContent.OpenComponent<BlazorBootstrap.GridColumns>(25);
                gridContent.AddAttribute(26, "ChildContent", (RenderFragment)(columns =>
                {
                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(27);
                    columns.AddComponentParameter(28, "HeaderText", "ID");
                    // PropertyName names the User property by string, so it has to stay in step
                    // with the property the cell template renders.
                    columns.AddComponentParameter(29, "PropertyName", "UserId");
                    columns.AddAttribute(30, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.AddContent(31, user.UserId);
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(32, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(33);
                    columns.AddComponentParameter(34, "HeaderText", "Nome");
                    columns.AddComponentParameter(35, "PropertyName", "Name");
                    columns.AddAttribute(36, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.AddContent(37, user.Name);
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(38, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(39);
                    columns.AddComponentParameter(40, "HeaderText", "CPF");
                    columns.AddComponentParameter(41, "PropertyName", "CpfView");
                    columns.AddAttribute(42, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.AddContent(43, user.CpfView);
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(44, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(45);
                    columns.AddComponentParameter(46, "HeaderText", "Administrador");
                    columns.AddComponentParameter(47, "PropertyName", "Admnistrator");
                    columns.AddAttribute(48, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.AddContent(49, user.Admnistrator ? "Sim" : "Não");
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(50, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(51);
                    columns.AddComponentParameter(52, "HeaderText", "Ativo");
                    columns.AddComponentParameter(53, "PropertyName", "Active");
                    columns.AddAttribute(54, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.AddContent(55, user.Active ? "Sim" : "Não");
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(56, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(57);
                    columns.AddComponentParameter(58, "HeaderText", "Criado Em ");
                    columns.AddComponentParameter(59, "PropertyName", "DatetimeCreated");
                    columns.AddAttribute(60, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        // Shown as day/month/year with 24-hour hours and minutes, using the format
                        // string, not the current culture's date pattern.
                        cell.AddContent(61, user.DatetimeCreated.ToString("dd/MM/yyyy HH:mm"));
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(62, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(63);
                    columns.AddAttribute(64, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.OpenComponent<BlazorBootstrap.Button>(65);
                        cell.AddComponentParameter(66, "Color", BlazorBootstrap.ButtonColor.Secondary);
                        // The lambda captures this row's user, so each edit button opens the modal
                        // on its own record.
                        cell.AddComponentParameter(67, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenModal(user.UserId)));
                        cell.AddAttribute(68, "ChildContent", (RenderFragment)(buttonContent =>
                        {
                            buttonContent.OpenComponent<BlazorBootstrap.Icon>(69);
                            buttonContent.AddComponentParameter(70, "Name", BlazorBootstrap.IconName.PencilFill);
                            buttonContent.CloseComponent();
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                    columns.AddMarkupContent(71, "\r\n                    ");

                    columns.OpenComponent<BlazorBootstrap.GridColumn<Domain.Entities.User>>(72);
                    columns.AddAttribute(73, "ChildContent", (RenderFragment<Domain.Entities.User>)(user => cell =>
                    {
                        cell.OpenComponent<BlazorBootstrap.Button>(74);
                        cell.AddComponentParameter(75, "Color", BlazorBootstrap.ButtonColor.Danger);
                        // Delete asks for confirmation itself, so the click goes straight to it.
                        cell.AddComponentParameter(76, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await Delete(user.UserId)));
                        cell.AddComponentParameter(77, "Loading", Deleting);
                        cell.AddAttribute(78, "ChildContent", (RenderFragment)(buttonContent =>
                        {
                            buttonContent.OpenComponent<BlazorBootstrap.Icon>(79);
                            buttonContent.AddComponentParameter(80, "Name", BlazorBootstrap.IconName.Trash);
                            buttonContent.CloseComponent();
                        }));
                        cell.CloseComponent();
                    }));
                    columns.CloseComponent();
                }));
                gridContent.CloseComponent();
            }));
            // Assigns the grid field once the grid component instance exists.
            builder.AddComponentReferenceCapture(81, value => grid = (BlazorBootstrap.Grid<Domain.Entities.User>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        // Rendered outside the if/else so the dialog exists, and its reference is captured, on
        // every render, including while the spinner shows.
        builder.OpenComponent<ModalDialog>(82);
        builder.AddComponentParameter(83, "Title", "Cria Usuário");
        builder.AddAttribute(84, "ChildContent", (RenderFragment)(modal =>
        {
            modal.OpenElement(85, "div");
            modal.AddAttribute(86, "class", "row");

            modal.OpenElement(87, "div");
            modal.AddAttribute(88, "class", "col-md-4");
            modal.OpenElement(89, "div");
            modal.AddAttribute(90, "class", "form-group");
            modal.AddMarkupContent(91, "<label class=\"control-label\" for=\"name\">\r\n                    Nome <span class=\"required\">*</span></label>\r\n                ");
            modal.OpenElement(92, "input");
            modal.AddAttribute(93, "type", "text");
            modal.AddAttribute(94, "id", "Name");
            modal.AddAttribute(95, "required", "required");
            modal.AddAttribute(96, "class", "form-control");
            // The value attribute, the onchange binder and SetUpdatesAttributeName together give a
            // two-way bind: User.Name is written when the input loses focus after a change, not on
            // each keystroke.
            modal.AddAttribute(97, "value", BindConverter.FormatValue(User.Name));
            modal.AddAttribute(98, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => User.Name = value, User.Name));
            modal.SetUpdatesAttributeName("value");
            modal.CloseElement();
            modal.CloseElement();
            modal.CloseElement();
            modal.AddMarkupContent(99, "\r\n        ");

            modal.OpenElement(100, "div");
            modal.AddAttribute(101, "class", "col-md-4");
            modal.OpenElement(102, "div");
            modal.AddAttribute(103, "class", "form-group");
            modal.AddMarkupContent(104, "<label class=\"control-label\" for=\"cpf\">\r\n                    CPF <span class=\"required\">*</span></label>\r\n                ");
            modal.OpenElement(105, "input");
            modal.AddAttribute(106, "type", "text");
            modal.AddAttribute(107, "id", "cpf");
            modal.AddAttribute(108, "name", "Cpf");
            modal.AddAttribute(109, "required", "required");
            modal.AddAttribute(110, "class", "form-control");
            // The raw text typed, masks included, is stored here; AddEditUser strips formatting
            // only at save time.
            modal.AddAttribute(111, "value", BindConverter.FormatValue(User.Cpf));
            modal.AddAttribute(112, "onchange", EventCallback.Factory.CreateBinder(this, (string value) => User.Cpf = value, User.Cpf));
            modal.SetUpdatesAttributeName("value");
            modal.CloseElement();
            modal.CloseElement();
            modal.CloseElement();
            modal.AddMarkupContent(113, "\r\n\r\n        ");

            modal.OpenElement(114, "div");
            modal.AddAttribute(115, "class", "col-md-2");
            modal.OpenElement(116, "div");
            modal.AddAttribute(117, "class", "form-group");
            modal.AddMarkupContent(118, "<br>\r\n                ");
            modal.OpenElement(119, "input");
            modal.AddAttribute(120, "type", "checkbox");
            modal.AddAttribute(121, "id", "administrator");
            modal.AddAttribute(122, "name", "Administrator");
            // The disabled attribute keeps the user from toggling this box, so it only reflects
            // the Admnistrator value of the opened user.
            modal.AddAttribute(123, "disabled", "disabled");
            modal.AddAttribute(124, "checked", User.Admnistrator);
            modal.AddAttribute(125, "value", BindConverter.FormatValue(User.Admnistrator));
            modal.AddAttribute(126, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => User.Admnistrator = value, User.Admnistrator));
            modal.SetUpdatesAttributeName("value");
            modal.CloseElement();
            modal.AddMarkupContent(127, "\r\n                Administrador\r\n            ");
            modal.CloseElement();
            modal.CloseElement();
            modal.AddMarkupContent(128, "\r\n        ");

            modal.OpenElement(129, "div");
            modal.AddAttribute(130, "class", "col-md-4");
            modal.OpenElement(131, "div");
            modal.AddAttribute(132, "class", "form-group");
            modal.AddMarkupContent(133, "<br>\r\n                ");
            modal.OpenElement(134, "input");
            modal.AddAttribute(135, "type", "checkbox");
            modal.AddAttribute(136, "id", "active");
            modal.AddAttribute(137, "name", "Active");
            // Disabled in the same way, so Active cannot be changed from this form either.
            modal.AddAttribute(138, "disabled", "disabled");
            modal.AddAttribute(139, "checked", User.Active);
            modal.AddAttribute(140, "value", BindConverter.FormatValue(User.Active));
            modal.AddAttribute(141, "onchange", EventCallback.Factory.CreateBinder(this, (bool value) => User.Active = value, User.Active));
            modal.SetUpdatesAttributeName("value");
            modal.CloseElement();
            modal.AddMarkupContent(142, "\r\n                Ativo\r\n            ");
            modal.CloseElement();
            modal.CloseElement();
            modal.AddMarkupContent(143, "\r\n\r\n        <div class=\"clearfix\"></div>\r\n\r\n        ");

            modal.OpenElement(144, "div");
            modal.AddAttribute(145, "class", "modal-footer");
            modal.AddAttribute(146, "style", "border-top:none");
            modal.OpenComponent<BlazorBootstrap.Button>(147);
            modal.AddComponentParameter(148, "Color", BlazorBootstrap.ButtonColor.Primary);
            // Cancel only closes the dialog; since User is a copy, the grid keeps the values it
            // had.
            modal.AddComponentParameter(149, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalDialog.Close()));
            modal.AddAttribute(150, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.AddContent(151, "Cancelar");
            }));
            modal.CloseComponent();
            modal.AddMarkupContent(152, "\r\n            ");
            modal.OpenComponent<BlazorBootstrap.Button>(153);
            modal.AddComponentParameter(154, "Color", BlazorBootstrap.ButtonColor.Success);
            modal.AddComponentParameter(155, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async () => await AddEditUser()));
            // Set from Adding, so the button shows its loading state on the renders that follow
            // AddEditUser setting the flag.
            modal.AddComponentParameter(156, "Loading", Adding);
            modal.AddAttribute(157, "ChildContent", (RenderFragment)(buttonContent =>
            {
                buttonContent.AddContent(158, "Salvar");
            }));
            modal.CloseComponent();
            modal.CloseElement();

            modal.CloseElement();
        }));
        // Captures the dialog instance so the handlers can open and close it.
        builder.AddComponentReferenceCapture(159, value => ModalDialog = (ModalDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The order matters: LoggedUser has to be read from storage before GetAll, because its
    /// CompanyId selects which users load. When this completes, users stops being null and the grid
    /// replaces the spinner.
    /// </summary>
    protected async override Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        LoggedUser = await browserStorageService.GetFromStorage<Domain.Entities.User>("user");

        users = await userService.GetAll(LoggedUser.CompanyId);
    }

    /// <summary>
    /// Shared by add and edit: the service receives the whole User, and the UserId on the copy from
    /// OpenModal (0 for a new one, from the default constructor) is all that tells the two apart. A
    /// failed check shows an alert and returns with the modal still open and Adding still false.
    /// </summary>
    private async Task AddEditUser()
    {
        try
        {
            // Stamped before the checks, so every saved user belongs to the logged user's company
            // whatever the form held.
            User.CompanyId = LoggedUser.CompanyId;

            if (string.IsNullOrEmpty(User.Name))
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe o nome do funcionário");

                return;
            }

            // Replaces the typed CPF with the RemoveFormatting result, so the checks and the save
            // both see the stripped value.
            User.Cpf = utilService.RemoveFormatting(User.Cpf);

            if (string.IsNullOrEmpty(User.Cpf))
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe o CPF");

                return;
            }

            // A stripped result must be exactly 11 characters; one of 10 or 12 is turned away with
            // the alert.
            if (User.Cpf.Length != 11)
            {
                await jsRuntime.InvokeVoidAsync("alert", "O CPF é obrigatório e deve possuir 11 números inteiros");

                return;
            }

            // All checks have passed and no await has run yet, so Save is the handler's first
            // yield, and the render Blazor makes at that point shows Save as loading.
            Adding = true;

            await userService.Save(User);

            // Reloads from the service rather than patching the list, so a new user appears with
            // whatever id and order the service returns.
            users = await userService.GetAll(LoggedUser.CompanyId);

            // Closed only after both calls succeed; if either throws, the catch leaves the dialog
            // open with the entered data for another try.
            ModalDialog.Close();

            Adding = false;
        }
        catch (Exception ex)
        {
            // Cleared here too, so an error does not leave the Save button stuck loading.
            Adding = false;

            await jsRuntime.InvokeVoidAsync("alert", ex.Message);
        }
    }

    /// <summary>
    /// Zero means add: a fresh User. Any other id copies the matching row from users.
    /// </summary>
    private void OpenModal(ushort IdUser)
    {
        if (IdUser == 0)
        {
            User = new Domain.Entities.User();
        }
        else
        {
            // The record with expression makes a shallow copy of the first matching row, so edits
            // in the form do not reach the grid's object; the id is expected to be present in
            // users.
            User = users.Where(u => u.UserId == IdUser).ToList()[0] with { };
        }

        // The dialog is opened only after User is set, so its render shows the chosen user's
        // values.
        ModalDialog.Open();
    }

    /// <summary>
    /// Confirms through the browser, deletes through the service, then removes the row from the
    /// local list rather than reloading it.
    /// </summary>
    private async Task Delete(ushort IdUser)
    {
        try
        {
            // The browser's confirm returns false on Cancel, and then nothing changes.
            if (!await jsRuntime.InvokeAsync<bool>("confirm", "Tem certeza que deseja deletar esse registro?"))
            {
                return;
            }

            Deleting = true;

            // If this throws, the catch below reports the error and resyncs the list.
            await userService.Delete(IdUser);

            await jsRuntime.InvokeVoidAsync("alert", "Funcionário deletado com sucesso");

            // Filters out the deleted id and re-sorts by Name, so the grid is left in name order
            // whatever order it had before.
            users = users.Where(u => u.UserId != IdUser).OrderBy(u => u.Name).ToList();

            Deleting = false;
        }
        catch (Exception ex)
        {
            Deleting = false;

            await jsRuntime.InvokeVoidAsync("alert", ex.Message);

            // Reloads from the service after a failure so the grid matches the stored data,
            // whether or not the delete went through.
            users = await userService.GetAll(LoggedUser.CompanyId);
        }
    }
}
