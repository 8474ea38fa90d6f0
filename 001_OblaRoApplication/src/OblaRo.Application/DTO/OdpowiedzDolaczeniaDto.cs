namespace OblaRo.Application.DTO;

//DTO do informowania o dolaczeniu użytkownika
public sealed record OdpowiedzDolaczeniaDto(
    Guid UczestnikId,
    string SekretSesji,
    string LiveKitUrl,
    string LiveKitToken
);
