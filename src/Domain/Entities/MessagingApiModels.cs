namespace GarreMex.Domain.Entities;

// The messaging API's JSON bodies, with the API's own property names.
public class SessionQrCodeReturn
{
    public bool sucesso { get; set; }
    public string? qrImagePngBase64 { get; set; }
}

public class SessionErrorReturn
{
    public string? erro { get; set; }
}

public class EnviarMensagem
{
    public string ddd { get; set; } = string.Empty;
    public string numero { get; set; } = string.Empty;
    public string texto { get; set; } = string.Empty;
}
