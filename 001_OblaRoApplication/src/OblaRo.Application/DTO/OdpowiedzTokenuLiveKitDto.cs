/*
 * Immutable record pairing a Token string with a Url string; two instances are equal when both
 * values match.
 */
namespace OblaRo.Application.DTO
{
    public sealed record OdpowiedzTokenuLiveKitDto(string Token, string Url);

}
