/*
 * A row of the sessions table as SessionService reads it. ApiId is the session's id at the
 * messaging API, and SessionStatus holds text such as session_not_connected.
 */
namespace GarreMex.Domain.Entities;

public class Session
{
    public uint SessionId { get; set; }
    public uint CompanyId { get; set; }
    public string ApiId { get; set; } = string.Empty;
    public string Ddd { get; set; } = string.Empty;
    public string Number { get; set; } = string.Empty;
    public int QtdMessagePreviowsMonth { get; set; }
    public int QtdMessageCurrentMonth { get; set; }
    public DateTime DatetimeCreated { get; set; }
    public string SessionStatus { get; set; } = string.Empty;
}
