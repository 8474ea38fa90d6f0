using OblaRo.Domain.Enumy;

namespace OblaRo.Application.DTO;
//DTO do informowania o dołączeniu usera

public sealed record OdpowiedzDolaczeniaDoCzatuDto(Guid UczestnikCzatuId);
