/*
 * Immutable record carrying only the nick for a viewer token request.
 */
namespace OblaRo.Application.Zapytania;

public sealed record ZadanieTokenuWidzaZapytanie(string Nick);
