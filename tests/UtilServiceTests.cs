/*
 * Unit tests of UtilService's string helpers, run without any database or browser, covering
 * whether digit strings fit uint and ulong, and how formatting is removed.
 */
using GarreMex.Application.Services;

namespace GarreMex.Tests;

public class UtilServiceTests
{
    private readonly UtilService util = new();

    /// <summary>
    /// 4294967296 is one past uint.MaxValue, so it fits only ulong, and 18446744073709551616 is one
    /// past ulong.MaxValue; signs, letters, blanks and leading spaces fit neither.
    /// </summary>
    [Theory]
    [InlineData("11", true, true)]
    [InlineData("1a", false, false)]
    [InlineData("", false, false)]
    [InlineData("-1", false, false)]
    [InlineData(" 11", false, false)]
    [InlineData("4294967296", false, true)]
    [InlineData("18446744073709551616", false, false)]
    public void IsUIntegerAndIsULongTakeDigitsThatFitTheType(string value, bool isUInteger, bool isULong)
    {
        Assert.Equal(isUInteger, util.IsUInteger(value));
        Assert.Equal(isULong, util.IsULong(value));
    }

    [Theory]
    [InlineData("111.444.777-35", "11144477735")]
    [InlineData("(11) 91234-5678", "11912345678")]
    [InlineData("12.345.678/0001-90", "12345678000190")]
    [InlineData(null, "")]
    public void RemoveFormattingKeepsTheDigits(string? value, string expected)
    {
        // Punctuation, spaces and brackets are dropped, and null gives an empty string.
        Assert.Equal(expected, util.RemoveFormatting(value));
    }
}
