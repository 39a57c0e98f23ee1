/*
 * Logs a user in by CPF, and lists, saves and deletes a company's users.
 */
using GarreMex.Application.InputModels;
using GarreMex.Domain.Entities;

namespace GarreMex.Application.Interfaces;

public interface IUserService
{
    Task<User> Login(LoginUser loginUser);
    Task<List<User>> GetAll(uint companyId);
    Task Save(User user);
    Task Delete(ushort userId);
}
