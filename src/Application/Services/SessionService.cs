/*
 * Reads and writes the sessions table through the SqliteService helpers. GetAll returns one
 * company's sessions ordered by Number. Insert adds a row and Delete removes one by id. Map turns
 * each result row into a Session by column position.
 */
using Microsoft.Data.Sqlite;
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;

namespace GarreMex.Application.Services;

public class SessionService : SqliteService, ISessionService
{
    public SessionService(IConfiguration configuration) : base(configuration)
    {
    }

    public async Task<List<Session>> GetAll(uint companyId)
    {
        // Map reads columns by index from 0 to 8, so this SELECT list and Map must keep the same
        // order.
        return await Query("SELECT SessionId, CompanyId, ApiId, Ddd, Number, QtdMessagePreviowsMonth, QtdMessageCurrentMonth, DatetimeCreated, SessionStatus FROM sessions WHERE CompanyId = $companyId ORDER BY Number",
            Map, ("$companyId", companyId));
    }

    // A new session gets its own id at the messaging API and starts not connected, with no messages.
    public async Task Insert(Session session)
    {
        // Only CompanyId, Ddd and Number are taken from the argument, and any other values set on
        // it are ignored. ApiId becomes 32 hex characters with no dashes, and DatetimeCreated is
        // local time. The argument's SessionId is not filled in afterwards.
        await Execute("INSERT INTO sessions (CompanyId, ApiId, Ddd, Number, QtdMessagePreviowsMonth, QtdMessageCurrentMonth, DatetimeCreated, SessionStatus) " +
            "VALUES ($companyId, $apiId, $ddd, $number, 0, 0, $now, 'session_not_connected')",
            ("$companyId", session.CompanyId), ("$apiId", Guid.NewGuid().ToString("N")), ("$ddd", session.Ddd), ("$number", session.Number), ("$now", DateTime.Now));
    }

    public async Task Delete(uint sessionId)
    {
        // An id that is not in the table changes no rows and raises no error.
        await Execute("DELETE FROM sessions WHERE SessionId = $sessionId", ("$sessionId", sessionId));
    }

    private static Session Map(SqliteDataReader reader)
    {
        return new Session
        {
            SessionId = reader.GetFieldValue<uint>(0),
            CompanyId = reader.GetFieldValue<uint>(1),
            ApiId = reader.GetString(2),
            Ddd = reader.GetString(3),
            Number = reader.GetString(4),
            QtdMessagePreviowsMonth = reader.GetInt32(5),
            QtdMessageCurrentMonth = reader.GetInt32(6),
            DatetimeCreated = reader.GetDateTime(7),
            SessionStatus = reader.GetString(8)
        };
    }
}
