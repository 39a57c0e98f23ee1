/*
 * Stores users in the users table on top of SqliteService. Login looks up an active user by CPF
 * with its punctuation removed. GetAll lists one company's users by name. Save inserts or updates
 * depending on UserId, and Delete removes a single row. Map builds a User from a row in the column
 * order of Select.
 */
using Microsoft.Data.Sqlite;
using GarreMex.Application.InputModels;
using GarreMex.Application.Interfaces;
using GarreMex.Domain.Entities;

namespace GarreMex.Application.Services;

public class UserService : SqliteService, IUserService
{
    /// <summary>
    /// Used by Login and GetAll, and Map reads these columns by position in this order.
    /// </summary>
    private const string Select = "SELECT UserId, CompanyId, Name, Cpf, Admnistrator, Active, DatetimeCreated FROM users";

    private readonly IUtilService _utilService;

    public UserService(IConfiguration configuration, IUtilService utilService) : base(configuration)
    {
        _utilService = utilService;
    }

    public async Task<User> Login(LoginUser loginUser)
    {
        // Typed text such as 123.456.789-09 is searched as 12345678909. Only a row whose stored
        // Cpf equals that stripped text, and whose Active is 1, matches.
        List<User> users = await Query($"{Select} WHERE Cpf = $cpf AND Active = 1", Map, ("$cpf", _utilService.RemoveFormatting(loginUser.Cpf)));
        // With no match the result is an empty User whose UserId is 0, never null.
        return users.FirstOrDefault() ?? new User();
    }

    public async Task<List<User>> GetAll(uint companyId)
    {
        List<User> users = await Query($"{Select} WHERE CompanyId = $companyId", Map, ("$companyId", companyId));
        // Sorted in memory with the default string comparer, which follows the current culture.
        return users.OrderBy(u => u.Name).ToList();
    }

    public async Task Save(User user)
    {
        // UserId 0 marks a user not yet stored. The insert creates an active, non-administrator
        // user, and the new id is not written back to the object.
        if (user.UserId == 0)
        {
            await Execute("INSERT INTO users (CompanyId, Name, Cpf, Admnistrator, Active, DatetimeCreated) VALUES ($companyId, $name, $cpf, 0, 1, $now)",
                ("$companyId", user.CompanyId), ("$name", user.Name), ("$cpf", user.Cpf), ("$now", DateTime.Now));
        }
        else
        {
            // Only Name and Cpf change here; CompanyId, Admnistrator and Active keep their stored
            // values.
            await Execute("UPDATE users SET Name = $name, Cpf = $cpf WHERE UserId = $userId",
                ("$name", user.Name), ("$cpf", user.Cpf), ("$userId", user.UserId));
        }
    }

    public async Task Delete(ushort userId)
    {
        await Execute("DELETE FROM users WHERE UserId = $userId", ("$userId", userId));
    }

    private static User Map(SqliteDataReader reader)
    {
        return new User
        {
            UserId = reader.GetFieldValue<ushort>(0),
            CompanyId = reader.GetFieldValue<uint>(1),
            Name = reader.GetString(2),
            Cpf = reader.GetString(3),
            Admnistrator = reader.GetBoolean(4),
            Active = reader.GetBoolean(5),
            DatetimeCreated = reader.GetDateTime(6)
        };
    }
}
