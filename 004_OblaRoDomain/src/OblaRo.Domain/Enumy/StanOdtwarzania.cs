/*
 * Playback state; Zatrzymany is the default, so a new event starts stopped.
 */
namespace OblaRo.Domain.Enumy;

public enum StanOdtwarzania
{
    Zatrzymany,
    Odtwarza,
    Wstrzymany
}
