/*
 * Checks a login command and returns the first failing rule's message, or null. The nick must be
 * non-blank and at most 64 characters. The password must be non-empty and at most 256 characters.
 */
using OblaRo.Application.Komendy;

namespace OblaRo.Application.Walidacja;

public static class WalidatorZalogujKomenda
{
    private const int MaksymalnaDlugoscNicku = 64;
    private const int MaksymalnaDlugoscHasla = 256;

    public static string? Waliduj(ZalogujKomenda komenda)
    {
        if (string.IsNullOrWhiteSpace(komenda.Nick))
        {
            return "Nick jest wymagany.";
        }

        if (komenda.Nick.Length > MaksymalnaDlugoscNicku)
        {
            return $"Nick moze miec maksymalnie {MaksymalnaDlugoscNicku} znakow.";
        }

        // IsNullOrEmpty is used here, so a password of only spaces passes while such a nick would
        // not.
        if (string.IsNullOrEmpty(komenda.Haslo))
        {
            return "Haslo jest wymagane.";
        }

        if (komenda.Haslo.Length > MaksymalnaDlugoscHasla)
        {
            return $"Haslo moze miec maksymalnie {MaksymalnaDlugoscHasla} znakow.";
        }

        return null;
    }
}
