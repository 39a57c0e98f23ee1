/*
 * Lists, adds and deletes a company's messaging sessions; SessionService implements it over
 * SQLite.
 */
using GarreMex.Domain.Entities;

namespace GarreMex.Application.Interfaces;

public interface ISessionService
{
    Task<List<Session>> GetAll(uint companyId);
    Task Insert(Session session);
    Task Delete(uint sessionId);
}
