/*
 * Carries the CPF typed on the login form to the user service.
 */
namespace GarreMex.Application.InputModels;

public class LoginUser
{
    public string Cpf { get; set; } = string.Empty;
}
