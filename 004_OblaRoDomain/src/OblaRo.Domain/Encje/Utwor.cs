/*
 * Song catalogue entry. Title and URL are required and trimmed, the duration in milliseconds must
 * be positive, and the performer is optional.
 */
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

public class Utwor
{
    public Guid Id { get; private set; }
    public string Tytul { get; private set; } = string.Empty;
    public string? Wykonawca { get; private set; }
    public string Url { get; private set; } = string.Empty;
    public int CzasTrwaniaMs { get; private set; }

    private Utwor() { }

    public static Utwor Utworz(string tytul, string? wykonawca, string url, int czasTrwaniaMs)
    {
        if (czasTrwaniaMs <= 0)
            throw new NieprawidlowyStanEncjiWyjatek("Czas trwania utworu musi byc dodatni.");
        return new Utwor
        {
            Id = Guid.NewGuid(),
            Tytul = RegulyEncji.WymaganyTekst(tytul, 200, "Tytul"),
            Wykonawca = string.IsNullOrWhiteSpace(wykonawca) ? null : RegulyEncji.WymaganyTekst(wykonawca, 200, "Wykonawca"),
            Url = RegulyEncji.WymaganyTekst(url, 2048, "Url"),
            CzasTrwaniaMs = czasTrwaniaMs
        };
    }
}
