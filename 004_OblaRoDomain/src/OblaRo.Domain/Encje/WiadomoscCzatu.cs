/*
 * Chat message created by Wyslij after it validates the ids, a nick of at most 40 characters, and
 * content of at most 500 characters with no angle brackets. Usun only flags the message; its
 * content stays.
 */
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

public class WiadomoscCzatu
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public Guid NadawcaTozsamoscId { get; private set; }
    public string Nick { get; private set; } = string.Empty;
    public string Tresc { get; private set; } = string.Empty;
    public DateTime WyslanoUtc { get; private set; }
    public bool Usunieta { get; private set; }

    private WiadomoscCzatu() { }

    // Tresc bez znakow < i >, zeby wiadomosc nie mogla przeniesc znacznikow HTML.
    public static WiadomoscCzatu Wyslij(Guid wydarzenieId, Guid nadawcaTozsamoscId, string nick, string tresc)
    {
        // Content is trimmed before the bracket check and stored trimmed. The content checks run
        // before the id and nick checks, so bad content is reported first.
        var sprawdzona = RegulyEncji.WymaganyTekst(tresc, 500, "Tresc wiadomosci");
        if (sprawdzona.IndexOfAny(['<', '>']) >= 0)
            throw new NieprawidlowyStanEncjiWyjatek("Tresc wiadomosci nie moze zawierac znakow < ani >.");

        return new WiadomoscCzatu
        {
            Id = Guid.NewGuid(),
            WydarzenieId = RegulyEncji.WymaganeId(wydarzenieId, "wydarzenia"),
            NadawcaTozsamoscId = RegulyEncji.WymaganeId(nadawcaTozsamoscId, "nadawcy"),
            Nick = RegulyEncji.WymaganyTekst(nick, 40, "Nick"),
            Tresc = sprawdzona,
            WyslanoUtc = DateTime.UtcNow
        };
    }

    public void Usun() => Usunieta = true;
}
