using System.Globalization;
using System.Text.RegularExpressions;
using GarreMex.Application.Interfaces;

namespace GarreMex.Application.Services;

public class UtilService : IUtilService
{
    // Digits only (no sign, no spaces), and the value fits the type.
    public bool IsUInteger(string value)
    {
        return uint.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out _);
    }

    public bool IsULong(string value)
    {
        return ulong.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out _);
    }

    // Drops the punctuation of a CPF or a phone number: . - / ( ) and white space.
    public string RemoveFormatting(string? value)
    {
        return value == null ? string.Empty : Regex.Replace(value, @"[.\-/()\s]", string.Empty);
    }
}
