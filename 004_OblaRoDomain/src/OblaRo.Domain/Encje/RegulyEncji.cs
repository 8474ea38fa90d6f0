/*
 * Shared validators that the entity factories and methods call before assigning a field. Each one
 * returns the accepted value, so it can be used inline in an object initializer, or throws
 * NieprawidlowyStanEncjiWyjatek.
 */
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

/// <summary>Wspolne sprawdzenia danych wejsciowych fabryk i metod encji.</summary>
internal static class RegulyEncji
{
    public static string WymaganyTekst(string? wartosc, int maksymalnaDlugosc, string nazwa)
    {
        if (string.IsNullOrWhiteSpace(wartosc))
            throw new NieprawidlowyStanEncjiWyjatek($"Pole {nazwa} jest wymagane.");
        var przyciety = wartosc.Trim();
        // The limit applies after trimming: "  abc  " with a limit of 3 passes and is stored as
        // "abc".
        if (przyciety.Length > maksymalnaDlugosc)
            throw new NieprawidlowyStanEncjiWyjatek($"Pole {nazwa} moze miec maksymalnie {maksymalnaDlugosc} znakow.");
        return przyciety;
    }

    public static Guid WymaganeId(Guid id, string nazwa)
        => id == Guid.Empty ? throw new NieprawidlowyStanEncjiWyjatek($"Identyfikator {nazwa} jest wymagany.") : id;

    public static int DodatniCzas(int czasSekundy)
        => czasSekundy <= 0 ? throw new NieprawidlowyStanEncjiWyjatek("Czas musi byc dodatni.") : czasSekundy;
}
