/*
 * Immutable record carrying a Nick string and a Haslo string as one command value.
 */
namespace OblaRo.Application.Komendy;

public sealed record ZalogujKomenda(string Nick, string Haslo);
