/*
 * Checks digit-only unsigned numbers and strips punctuation from CPF or phone text.
 */
namespace GarreMex.Application.Interfaces;

public interface IUtilService
{
    bool IsUInteger(string value);
    bool IsULong(string value);
    string RemoveFormatting(string? value);
}
