/*
 * Lists the logged-in user's company sessions in a grid and hosts three modal dialogs: create a
 * session, send a message and show a connection QR code. The markup is built by hand through a
 * RenderTreeBuilder. On init the page reads the stored user and loads the sessions, and a spinner
 * shows until then. Buttons in the grid cells call OpenModal, OpenModalQrCode,
 * OpenModalSendMessage and Delete. The dialog buttons call AddEditSession, SendMessage and
 * FecharModalQrCode, which reassign the sessions field so the next render shows fresh rows. The QR
 * and send actions call an HTTP messaging service whose base address is read from the
 * "MessagingApi" configuration key.
 */
using BlazorBootstrap;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;
using GarreMex.LocalStorage;
using GarreMex.Pages.Several;
using System.Net;
using System.Net.Http.Headers;
using System.Text.Json;

namespace GarreMex.Pages.Sessions;

[Route("/session/list")]
public class SessionListPage : ComponentBase
{
    [Inject] private IJSRuntime jsRuntime { get; set; } = null!;
    [Inject] private BrowserStorageService browserStorageService { get; set; } = null!;
    [Inject] private IUtilService utilService { get; set; } = null!;
    [Inject] private ISessionService sessionService { get; set; } = null!;
    [Inject] private IConfiguration configuration { get; set; } = null!;
    /// <summary>
    /// A null value means "not loaded yet" and makes BuildRenderTree show the spinner.
    /// OnInitializedAsync always leaves it non-null, falling back to an empty list, so the spinner
    /// cannot stay up after a failed load.
    /// </summary>
    private List<Session>? sessions { get; set; } = null!;
    /// <summary>
    /// The session being created in the "Cria Sessão" dialog. The form writes only Number into it;
    /// CompanyId and Ddd are copied in by AddEditSession. OpenModal replaces the whole object each
    /// time the dialog opens.
    /// </summary>
    private Session Session { get; set; } = new();
    private Domain.Entities.User LoggedUser { get; set; } = new();
    private string SelectedOpt { get; set; } = "";
    /// <summary>
    /// The DDD typed in the create dialog is kept here rather than in Session. It reaches
    /// Session.Ddd only after AddEditSession has validated it.
    /// </summary>
    private string Ddd { get; set; } = "";

    /// <summary>
    /// The three dialog fields are filled by AddComponentReferenceCapture during rendering. Every
    /// handler that opens or closes a dialog therefore depends on at least one render having run
    /// first.
    /// </summary>
    private ModalDialog ModalDialog { get; set; } = null!;
    private ModalDialog ModalDialogQrCode { get; set; } = null!;
    private ModalDialog ModalDialogSend { get; set; } = null!;
    private Grid<Session> grid = null!;
    /// <summary>
    /// Passed as the Loading parameter of both the "Salvar" button and the "Enviar" button in the
    /// send dialog.
    /// </summary>
    private bool Adding { get; set; } = false;
    /// <summary>
    /// A single flag is shared by every row's delete button, so all of them show the loading state
    /// while any one delete is in progress.
    /// </summary>
    private bool Deleting { get; set; } = false;

    /// <summary>
    /// Used as the img src in the "Conectar" dialog. OpenModalQrCode overwrites it with the image
    /// string from the QR code response.
    /// </summary>
    private string QrcodeImage { get; set; } = "logo.png";
    private string DddSend { get; set; } = string.Empty;
    private string NumberSend { get; set; } = string.Empty;
    private string MessageSend { get; set; } = string.Empty;
    /// <summary>
    /// Set by OpenModalSendMessage to the row's ApiId and used as the last segment of the send URL
    /// in SendMessage.
    /// </summary>
    private string ApiIdSend { get; set; } = string.Empty;

    /// <summary>
    /// Sequence numbers are fixed literals tied to positions in the code, which lets the renderer
    /// match frames between renders. The helper methods open regions, so their inner numbers
    /// restart at 0 without clashing with the numbers used here.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The three dialogs are emitted after this if/else, so they are rendered and their
        // references captured even while the spinner is showing.
        if (sessions == null)
        {
            builder.OpenComponent<Spinner>(0);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row");
            builder.AddMarkupContent(3, "<div class=\"col col-md-12\"><h3>Lista de Sessões</h3></div>");

            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "col-md-12 col-sm-12");
            builder.OpenComponent<Button>(6);
            builder.AddComponentParameter(7, "Color", ButtonColor.Primary);
            // Passing 0 tells OpenModal to start a blank Session instead of looking one up.
            builder.AddComponentParameter(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenModal(0)));
            RenderFragment addContent = content =>
            {
                content.OpenComponent<Icon>(10);
                content.AddComponentParameter(11, "Name", IconName.PlusCircle);
                content.CloseComponent();
                content.AddContent(12, " Adicionar ");
            };
            builder.AddComponentParameter(9, "ChildContent", addContent);
            builder.CloseComponent();
            builder.CloseElement();

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-md-12 col-sm-12");
            builder.AddMarkupContent(16, "<br>");
            builder.OpenComponent<Grid<Session>>(17);
            builder.AddComponentParameter(18, "Class", "table table-hover table-bordered");
            builder.AddComponentParameter(19, "Data", sessions);
            builder.AddComponentParameter(20, "FixedHeader", true);
            builder.AddComponentParameter(21, "Height", 800f);
            builder.AddComponentParameter(22, "Responsive", true);
            builder.AddComponentParameter(23, "Unit", Unit.Px);
            RenderFragment gridContent = gridBuilder =>
            {
                gridBuilder.OpenComponent<GridColumns>(25);
                RenderFragment columns = columnsBuilder =>
                {
                    AddColumn(columnsBuilder, 27, "ID", "SessionId",
                        session => cell => cell.AddContent(0, session.SessionId));
                    AddColumn(columnsBuilder, 33, "ID da Sessão da API", "ApiId",
                        session => cell => cell.AddContent(0, session.ApiId));
                    // The value is split as the first five digits, a dash, then the last four,
                    // which assumes the 9-digit numbers that AddEditSession enforces. For example,
                    // Ddd "11" with Number "987654321" renders as "(11) 98765-4321".
                    AddColumn(columnsBuilder, 39, "Número do WhatsApp", "Number",
                        session => cell => cell.AddContent(0, $"({session.Ddd}) {session.Number.Substring(0, 5)}-{session.Number.Substring(5, 4)}"));
                    AddColumn(columnsBuilder, 45, "Qtd. Envio Mês Anterior", "QtdMessagePreviowsMonth",
                        session => cell => cell.AddContent(0, session.QtdMessagePreviowsMonth));
                    AddColumn(columnsBuilder, 51, "Qtd. Envio Mês Corrente", "QtdMessageCurrentMonth",
                        session => cell => cell.AddContent(0, session.QtdMessageCurrentMonth));
                    AddColumn(columnsBuilder, 57, "Criada Em ", "DatetimeCreated",
                        session => cell => cell.AddContent(0, session.DatetimeCreated.ToString("dd/MM/yyyy HH:mm")));
                    // Only the two literal status values produce content. A session with any other
                    // status gets an empty cell.
                    AddColumn(columnsBuilder, 63, "Status ", "SessionStatus", session => cell =>
                    {
                        if (session.SessionStatus == "session_not_connected")
                        {
                            cell.OpenComponent<Button>(0);
                            cell.AddComponentParameter(1, "Color", ButtonColor.Secondary);
                            // The lambda captures this row's session, so each button requests the
                            // QR code for its own ApiId.
                            cell.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenModalQrCode(session.ApiId)));
                            RenderFragment notConnected = content => content.AddMarkupContent(4, "Não Conectado\r\n<img src=\"qrcode.png\" width=\"20px\" height=\"20px\">");
                            cell.AddComponentParameter(3, "ChildContent", notConnected);
                            cell.CloseComponent();
                        }
                        else if (session.SessionStatus == "session_connected")
                        {
                            cell.AddMarkupContent(5, "<label>\r\nConectado <img src=\"logo.png\" width=\"20px\" height=\"20px\">\r\n<br>\r\n<a href=\"https://api.messaging.example/swagger/index.html\" target=\"_blank\">Acessar a API</a></label>");
                        }
                    });
                    // A null header and property name make AddColumn omit those parameters, which
                    // gives an action column with no header text. The send button appears only for
                    // connected sessions.
                    AddColumn(columnsBuilder, 74, null, null, session => cell =>
                    {
                        if (session.SessionStatus == "session_connected")
                        {
                            cell.OpenComponent<Button>(0);
                            cell.AddComponentParameter(1, "Color", ButtonColor.Secondary);
                            cell.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenModalSendMessage(session.ApiId)));
                            RenderFragment sendContent = content => content.AddMarkupContent(4, "Enviar\r\n<img src=\"enviar.png\" width=\"20px\" height=\"20px\">");
                            cell.AddComponentParameter(3, "ChildContent", sendContent);
                            cell.CloseComponent();
                        }
                    });
                    AddColumn(columnsBuilder, 82, null, null, session => cell =>
                    {
                        cell.OpenComponent<Button>(0);
                        cell.AddComponentParameter(1, "Color", ButtonColor.Danger);
                        // The row's SessionId is captured per cell, so the button deletes only
                        // that row.
                        cell.AddComponentParameter(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Delete(session.SessionId)));
                        cell.AddComponentParameter(3, "Loading", Deleting);
                        RenderFragment deleteContent = content =>
                        {
                            content.OpenComponent<Icon>(5);
                            content.AddComponentParameter(6, "Name", IconName.Trash);
                            content.CloseComponent();
                        };
                        cell.AddComponentParameter(4, "ChildContent", deleteContent);
                        cell.CloseComponent();
                    });
                };
                gridBuilder.AddComponentParameter(26, "ChildContent", columns);
                gridBuilder.CloseComponent();
            };
            builder.AddComponentParameter(24, "ChildContent", gridContent);
            // Keeps a reference to the rendered grid component.
            builder.AddComponentReferenceCapture(91, value => grid = (Grid<Session>)value);
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }

        builder.OpenComponent<ModalDialog>(92);
        builder.AddComponentParameter(93, "Title", "Cria Sessão");
        RenderFragment sessionForm = form =>
        {
            form.OpenElement(95, "div");
            form.AddAttribute(96, "class", "row");
            // Binds to the page's Ddd field, not to Session.Ddd. The number input binds directly
            // to Session.Number.
            AddTextInput(form, 97, "col-md-4", "Ddd", "DDD", Ddd, value => Ddd = value);
            AddTextInput(form, 110, "col-md-4", "Number", "Número", Session.Number, value => Session.Number = value);
            form.AddMarkupContent(122, "<div class=\"clearfix\"></div>");
            form.OpenElement(123, "div");
            form.AddAttribute(124, "class", "modal-footer");
            form.AddAttribute(125, "style", "border-top:none");
            AddButton(form, 126, ButtonColor.Primary, EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalDialog.Close()), null,
                content => content.AddContent(0, "Cancelar"));
            // AddEditSession validates and saves the session. The Adding flag turns this button
            // into a loading indicator while the save is in progress.
            AddButton(form, 132, ButtonColor.Success, EventCallback.Factory.Create<MouseEventArgs>(this, AddEditSession), Adding,
                content => content.AddContent(0, "Salvar"));
            form.CloseElement();
            form.CloseElement();
        };
        builder.AddComponentParameter(94, "ChildContent", sessionForm);
        builder.AddComponentReferenceCapture(138, value => ModalDialog = (ModalDialog)value);
        builder.CloseComponent();

        builder.OpenComponent<ModalDialog>(140);
        builder.AddComponentParameter(141, "Title", "Enviar mensagem");
        RenderFragment sendForm = form =>
        {
            form.OpenElement(143, "div");
            form.AddAttribute(144, "class", "row");
            // The send dialog keeps its own DDD, number and message fields, separate from the
            // create dialog's.
            AddTextInput(form, 145, "col-md-4", "Ddd", "DDD", DddSend, value => DddSend = value);
            AddTextInput(form, 158, "col-md-4", "Number", "Número WhatsApp", NumberSend, value => NumberSend = value);
            AddTextInput(form, 171, "col-md-12", "Mensagem", "Mensagem", MessageSend, value => MessageSend = value);
            form.AddMarkupContent(183, "<div class=\"clearfix\"></div>");
            form.OpenElement(184, "div");
            form.AddAttribute(185, "class", "modal-footer");
            form.AddAttribute(186, "style", "border-top:none");
            AddButton(form, 187, ButtonColor.Primary, EventCallback.Factory.Create<MouseEventArgs>(this, () => ModalDialogSend.Close()), null,
                content => content.AddContent(0, "Cancelar"));
            // Reuses the Adding flag for its loading state, although SendMessage itself only ever
            // resets that flag to false.
            AddButton(form, 193, ButtonColor.Success, EventCallback.Factory.Create<MouseEventArgs>(this, SendMessage), Adding,
                content => content.AddMarkupContent(0, "Enviar <img src=\"enviar.png\" width=\"20px\" height=\"20px\">"));
            form.CloseElement();
            form.CloseElement();
        };
        builder.AddComponentParameter(142, "ChildContent", sendForm);
        builder.AddComponentReferenceCapture(199, value => ModalDialogSend = (ModalDialog)value);
        builder.CloseComponent();

        builder.OpenComponent<ModalDialog>(201);
        builder.AddComponentParameter(202, "Title", "Conectar");
        RenderFragment qrCodeContent = form =>
        {
            form.OpenElement(204, "div");
            form.AddAttribute(205, "class", "row");
            form.OpenElement(206, "div");
            form.AddAttribute(207, "class", "col-md-4");
            form.OpenElement(208, "img");
            // Re-rendered with whatever QrcodeImage holds at the time, so it shows the QR code
            // once OpenModalQrCode has stored the returned image.
            form.AddAttribute(209, "src", QrcodeImage);
            form.AddAttribute(210, "width", "300px");
            form.AddAttribute(211, "height", "300px");
            form.CloseElement();
            form.CloseElement();
            form.AddMarkupContent(212, "<div class=\"clearfix\"></div>");
            form.OpenElement(213, "div");
            form.AddAttribute(214, "class", "modal-footer");
            form.AddAttribute(215, "style", "border-top:none");
            // Closing goes through FecharModalQrCode rather than calling Close directly, so the
            // session list is reloaded first.
            AddButton(form, 216, ButtonColor.Primary, EventCallback.Factory.Create<MouseEventArgs>(this, FecharModalQrCode), null,
                content => content.AddContent(0, "Fechar"));
            form.CloseElement();
            form.CloseElement();
        };
        builder.AddComponentParameter(203, "ChildContent", qrCodeContent);
        builder.AddComponentReferenceCapture(221, value => ModalDialogQrCode = (ModalDialog)value);
        builder.CloseComponent();
    }

    /// <summary>
    /// Wraps one GridColumn in its own region so that each call's fixed inner numbers (0 to 3) stay
    /// unique within the caller's sequence. HeaderText and PropertyName are added only when
    /// non-null, so the component's defaults apply otherwise. The cell fragment receives each
    /// Session row and writes that row's content.
    /// </summary>
    private static void AddColumn(RenderTreeBuilder builder, int sequence, string? headerText, string? propertyName, RenderFragment<Session> cell)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<GridColumn<Session>>(0);
        if (headerText != null)
        {
            builder.AddComponentParameter(1, "HeaderText", headerText);
        }
        if (propertyName != null)
        {
            builder.AddComponentParameter(2, "PropertyName", propertyName);
        }
        builder.AddComponentParameter(3, "ChildContent", cell);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// When loading is null, the Loading parameter is not set at all, which leaves the Button at
    /// its default. The Cancel and Close buttons rely on this.
    /// </summary>
    private static void AddButton(RenderTreeBuilder builder, int sequence, ButtonColor color, EventCallback<MouseEventArgs> onClick, bool? loading, RenderFragment content)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<Button>(0);
        builder.AddComponentParameter(1, "Color", color);
        builder.AddComponentParameter(2, "onclick", onClick);
        if (loading.HasValue)
        {
            builder.AddComponentParameter(3, "Loading", loading.Value);
        }
        builder.AddComponentParameter(4, "ChildContent", content);
        builder.CloseComponent();
        builder.CloseRegion();
    }

    private void AddTextInput(RenderTreeBuilder builder, int sequence, string columnClass, string id, string label, string value, Action<string> setter)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", columnClass);
        builder.OpenElement(2, "div");
        builder.AddAttribute(3, "class", "form-group");
        // The label text and id are placed straight into raw markup, so they come only from the
        // literals passed in by BuildRenderTree.
        builder.AddMarkupContent(4, $"<label class=\"control-label\" for=\"{id}\">\r\n{label} <span class=\"required\">*</span></label>");
        builder.OpenElement(5, "input");
        builder.AddAttribute(6, "type", "text");
        builder.AddAttribute(7, "id", id);
        builder.AddAttribute(8, "required", "required");
        builder.AddAttribute(9, "class", "form-control");
        builder.AddAttribute(10, "value", BindConverter.FormatValue(value));
        builder.AddAttribute(11, "onchange", EventCallback.Factory.CreateBinder(this, setter!, value));
        // Tells the renderer that the value attribute is also changed by the browser. Without it,
        // a re-render with the same bound value could leave stale text in the input.
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();

        try
        {
            // The stored "user" entry supplies the CompanyId that scopes every later session query
            // on this page.
            LoggedUser = await browserStorageService.GetFromStorage<Domain.Entities.User>("user");
            sessions = await sessionService.GetAll(LoggedUser.CompanyId);
        }
        catch (Exception ex)
        {
            await jsRuntime.InvokeVoidAsync("alert", ex.Message);
            // Any failure while reading the user or the sessions is shown as an alert. The empty
            // list then lets the grid render with no rows instead of the spinner.
            sessions = new List<Session>();
        }
    }

    /// <summary>
    /// Checks run in order, and each failure alerts and returns with nothing saved and the dialog
    /// still open. For the DDD, "1" fails the length check, "10" fails the lower bound and "11"
    /// passes; the two-digit length caps the value at 99. The number must be numeric and exactly 9
    /// characters, so "987654321" passes and "98765432" fails. Only after every check passes is the
    /// session inserted, the list reloaded and the dialog closed.
    /// </summary>
    async Task AddEditSession()
    {
        try
        {
            // CompanyId is set before validation, so the in-dialog Session is tagged with the
            // user's company even when a check fails.
            Session.CompanyId = LoggedUser.CompanyId;

            if (string.IsNullOrEmpty(Ddd))
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe o DDD com dois dígitos");
                return;
            }

            // Short-circuit evaluation means uint.Parse runs only after IsUInteger has returned
            // true for Ddd.
            if (!utilService.IsUInteger(Ddd) || Ddd.Length != 2 || uint.Parse(Ddd) < 11)
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe o DDD com um número entre 11 e 99");
                return;
            }

            Session.Ddd = Ddd;

            if (string.IsNullOrEmpty(Session.Number))
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe um número de celular sem caracteres especiais com 9 dígitos");
                return;
            }

            if(!utilService.IsULong(Session.Number))
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe um número de celular sem caracteres especiais com 9 dígitos");
                return;
            }

            if(Session.Number.Length != 9)
            {
                await jsRuntime.InvokeVoidAsync("alert", "Informe um número de celular sem caracteres especiais com 9 dígitos");
                return;
            }

            // Set only after validation, so a rejected form never shows the loading state.
            Adding = true;

            //Aqui salva
            await sessionService.Insert(Session);

            // Reloaded from the service rather than appended locally, so the grid shows whatever
            // the service assigned to the new row.
            sessions = await sessionService.GetAll(LoggedUser.CompanyId);

            ModalDialog.Close();

            Adding = false;
        }
        catch (Exception ex)
        {
            // Reset here as well so the Salvar button does not stay in the loading state after a
            // failed insert or reload.
            Adding = false;

            await jsRuntime.InvokeVoidAsync("alert", ex.Message);

        }
    }

    /// <summary>
    /// With 0 the dialog starts from a blank Session. Any other id is looked up in the loaded list
    /// and must match a row, because indexing an empty result throws.
    /// </summary>
    private void OpenModal(uint IdSession)
    {
        if (IdSession == 0)
        {
            Session = new Session();
        }
        else
        {
            Session = sessions.Where(u => u.SessionId == IdSession).ToList()[0];
        }

        ModalDialog.Open();
    }

    /// <summary>
    /// Requests the QR code for the session with the given API id. The response is processed only
    /// when the status is 200; any other status produces no alert and leaves the dialog closed. The
    /// body is first read as a QR result. If sucesso is not true, the same JSON is read again as an
    /// error object and its erro text is alerted.
    /// </summary>
    private async Task OpenModalQrCode(string apiId)
    {
        try
        {
            using HttpClient client = new HttpClient();
            using HttpResponseMessage response = await client.GetAsync($"{configuration["MessagingApi"]}/api/sessao/obterqrcode/{apiId}");

            if (response.StatusCode == HttpStatusCode.OK)
            {
                string jsonString = await response.Content.ReadAsStringAsync();
                SessionQrCodeReturn? rsp = JsonSerializer.Deserialize<SessionQrCodeReturn>(jsonString);

                if (rsp!.sucesso == true)
                {
                    ModalDialogQrCode.Open();
                    // The image is assigned after Open, but the re-render that follows the handler
                    // picks up the new src.
                    QrcodeImage = rsp.qrImagePngBase64!;
                }
                else
                {
                    SessionErrorReturn? rspError = JsonSerializer.Deserialize<SessionErrorReturn>(jsonString);
                    await jsRuntime.InvokeVoidAsync("alert", rspError!.erro);
                }
            }
        }
        catch (Exception ex)
        {
            await jsRuntime.InvokeVoidAsync("alert", ex.Message);
        }
    }

    /// <summary>
    /// Only records which API session to send through and opens the dialog. The DDD, number and
    /// message fields keep their values from the previous send.
    /// </summary>
    private void OpenModalSendMessage(string apiId)
    {
        ApiIdSend = apiId;
        ModalDialogSend.Open();
    }

    /// <summary>
    /// Reloads the sessions before closing, so the status column reflects any change that happened
    /// while the QR code was showing. If the reload throws, the dialog stays open and the error is
    /// alerted.
    /// </summary>
    private async Task FecharModalQrCode()
    {
        try
        {
            sessions = await sessionService.GetAll(LoggedUser.CompanyId);

            ModalDialogQrCode.Close();
        }
        catch (Exception ex)
        {
            await jsRuntime.InvokeVoidAsync("alert", ex.Message);
        }
    }

    async Task Delete(uint IdSession)
    {
        try
        {
            // The browser confirm dialog returns false on Cancel, and in that case nothing is sent
            // to the service.
            bool confirmed = await jsRuntime.InvokeAsync<bool>("confirm", "Tem certeza que deseja deletar esse registro?");

            if (!confirmed) return;

            Deleting = true;

            await sessionService.Delete(IdSession);

            await jsRuntime.InvokeVoidAsync("alert", "Sessão deletada com sucesso");

            // Removes the row locally instead of refetching it and reorders the rest by Number as
            // strings. For example, rows with numbers "999999999" and "911111111" come out as
            // "911111111" then "999999999".
            sessions = sessions.Where(u => u.SessionId != IdSession).OrderBy(u => u.Number).ToList();

            Deleting = false;

        }
        catch (Exception ex)
        {
            Deleting = false;

            await jsRuntime.InvokeVoidAsync("alert", ex.Message);

            // On failure the list is refetched from the service, so the grid matches the server
            // whether or not the delete took effect.
            sessions = await sessionService.GetAll(LoggedUser.CompanyId);
        }
    }

    /// <summary>
    /// Sends the send dialog's DDD, number and text as JSON to the messaging service for the
    /// session in ApiIdSend. On status 200 the user is alerted and only the message text is
    /// cleared. Any other status produces no alert. The dialog closes whenever no exception occurs;
    /// an exception leaves it open and alerts the error.
    /// </summary>
    private async Task SendMessage()
    {
        try
        {
            var json = new EnviarMensagem(){
                ddd = this.DddSend,
                numero = this.NumberSend,
                texto = this.MessageSend
            };
            var content = new StringContent(JsonSerializer.Serialize(json), new MediaTypeHeaderValue("application/json"));

            using HttpClient client = new HttpClient();
            using HttpResponseMessage response = await client.PostAsync($"{configuration["MessagingApi"]}/api/cliente/enviarMensagem/{this.ApiIdSend}", content);
            
            if (response.StatusCode == HttpStatusCode.OK)
            {
                await jsRuntime.InvokeVoidAsync("alert", "Mensagem enviada com sucesso");
                this.MessageSend = "";
            }
            
            ModalDialogSend.Close();

            

        }
        catch (Exception ex)
        {
            // Cleared here so the send button, which shares this flag, does not remain in the
            // loading state after an exception.
            Adding = false;

            await jsRuntime.InvokeVoidAsync("alert", ex.Message);

        }
    }
}
