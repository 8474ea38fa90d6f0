/*
 * Carries the nick and role used to request a LiveKit token.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Application.Zapytania;

public sealed record WygenerujTokenLiveKitZapytanie(
    string Nick,
    RolaUzytkownika Rola);
