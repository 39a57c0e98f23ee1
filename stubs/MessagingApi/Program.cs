// Stand-in for the outside messaging API server: the few calls the portal makes, working on the
// portal's own SQLite database (the real API keeps the sessions' status and message counts).
using Microsoft.Data.Sqlite;
using QRCoder;

namespace MessagingApi;

public static class Program
{
    public static void Main(string[] args)
    {
        Create(args).Run();
    }

    public static WebApplication Create(string[] args)
    {
        WebApplication app = WebApplication.CreateBuilder(args).Build();
        string connectionString = app.Configuration.GetConnectionString("Default")!;

        int Execute(string sql, string apiId)
        {
            using SqliteConnection connection = new(connectionString);
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = sql;
            command.Parameters.AddWithValue("$apiId", apiId);
            return command.ExecuteNonQuery();
        }

        string? Status(string apiId)
        {
            using SqliteConnection connection = new(connectionString);
            connection.Open();
            using SqliteCommand command = connection.CreateCommand();
            command.CommandText = "SELECT SessionStatus FROM sessions WHERE ApiId = $apiId";
            command.Parameters.AddWithValue("$apiId", apiId);
            return command.ExecuteScalar() as string;
        }

        // The QR code holds the address that the phone opens to connect the session.
        app.MapGet("/api/sessao/obterqrcode/{apiId}", (string apiId, HttpRequest request) =>
        {
            string? status = Status(apiId);
            if (status == null)
            {
                return Results.Ok(new { sucesso = false, erro = "Sessão não encontrada" });
            }
            if (status == "session_connected")
            {
                return Results.Ok(new { sucesso = false, erro = "Sessão já conectada" });
            }
            byte[] png = PngByteQRCodeHelper.GetQRCode($"{request.Scheme}://{request.Host}/api/sessao/conectar/{apiId}", QRCodeGenerator.ECCLevel.M, 10);
            return Results.Ok(new { sucesso = true, qrImagePngBase64 = "data:image/png;base64," + Convert.ToBase64String(png) });
        });

        app.MapGet("/api/sessao/conectar/{apiId}", (string apiId) =>
            Execute("UPDATE sessions SET SessionStatus = 'session_connected' WHERE ApiId = $apiId", apiId) > 0
                ? Results.Ok(new { sucesso = true })
                : Results.NotFound(new { sucesso = false, erro = "Sessão não encontrada" }));

        app.MapPost("/api/cliente/enviarMensagem/{apiId}", (string apiId, Mensagem mensagem) =>
        {
            if (string.IsNullOrWhiteSpace(mensagem.Ddd) || string.IsNullOrWhiteSpace(mensagem.Numero) || string.IsNullOrWhiteSpace(mensagem.Texto))
            {
                return Results.BadRequest(new { sucesso = false, erro = "Informe ddd, numero e texto" });
            }
            if (Execute("UPDATE sessions SET QtdMessageCurrentMonth = QtdMessageCurrentMonth + 1 WHERE ApiId = $apiId AND SessionStatus = 'session_connected'", apiId) == 0)
            {
                return Results.BadRequest(new { sucesso = false, erro = "Sessão não conectada" });
            }
            app.Logger.LogInformation("Sessão {ApiId} enviou para ({Ddd}) {Numero}: {Texto}", apiId, mensagem.Ddd, mensagem.Numero, mensagem.Texto);
            return Results.Ok(new { sucesso = true });
        });

        return app;
    }

    public record Mensagem(string? Ddd, string? Numero, string? Texto);
}
