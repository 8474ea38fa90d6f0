/*
 * Chat participant created by Dolacz with a trimmed nick of at most 40 characters and a join time.
 * The mute flag can be set and cleared, while the ban flag, once set, has no method that clears
 * it.
 */
namespace OblaRo.Domain.Encje;

public class UczestnikCzatu
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public string Nick { get; private set; } = string.Empty;
    public DateTime DolaczylUtc { get; private set; }
    public bool Wyciszony { get; private set; }
    public bool Zbanowany { get; private set; }

    private UczestnikCzatu() { }

    public static UczestnikCzatu Dolacz(Guid wydarzenieId, string nick) => new()
    {
        Id = Guid.NewGuid(),
        WydarzenieId = RegulyEncji.WymaganeId(wydarzenieId, "wydarzenia"),
        Nick = RegulyEncji.WymaganyTekst(nick, 40, "Nick"),
        DolaczylUtc = DateTime.UtcNow
    };

    public void Wycisz() => Wyciszony = true;

    public void Odcisz() => Wyciszony = false;

    public void Zbanuj() => Zbanowany = true;
}
