/*
 * Checks a LiveKit token query and returns the first error message, or null when it is valid. The
 * nick must be non-blank and at most 64 characters; the role is not checked.
 */
using OblaRo.Application.Zapytania;

namespace OblaRo.Application.Walidacja;

public static class WalidatorWygenerujTokenLiveKitZapytanie
{
    private const int MaksymalnaDlugoscNicku = 64;

    public static string? Waliduj(WygenerujTokenLiveKitZapytanie zapytanie)
    {
        if (string.IsNullOrWhiteSpace(zapytanie.Nick))
        {
            return "Nick jest wymagany.";
        }

        if (zapytanie.Nick.Length > MaksymalnaDlugoscNicku)
        {
            return $"Nick moze miec maksymalnie {MaksymalnaDlugoscNicku} znakow.";
        }

        return null;
    }
}
