/*
 * A row of the users table, compared by value because it is a record.
 */
namespace GarreMex.Domain.Entities;

public record User
{
    public ushort UserId { get; set; }
    public uint CompanyId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string Cpf { get; set; } = string.Empty;
    /// <summary>
    /// A Cpf that parses as a number is padded and punctuated, so 12345678909 gives 123.456.789-09.
    /// Any other text is shown unchanged.
    /// </summary>
    public string CpfView => ulong.TryParse(Cpf, out ulong cpf) ? cpf.ToString(@"000\.000\.000\-00") : Cpf;
    public bool Admnistrator { get; set; }
    public bool Active { get; set; }
    public DateTime DatetimeCreated { get; set; }
}
