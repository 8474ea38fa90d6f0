/*
 * Waiting-room participant whose status moves between Oczekuje and NaScenie. WpuscNaScene accepts
 * only a waiting participant, and ZdejmijZeSceny returns a staged one to waiting. Odrzuc and
 * Zbanuj overwrite the status from any state. The factory also builds a LiveKit identity from the
 * generated id, and a hashed session secret can be stored later.
 */
using OblaRo.Domain.Enumy;
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

public class UczestnikOczekujacy
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public string Nick { get; private set; } = string.Empty;
    public string LiveKitIdentity { get; private set; } = string.Empty;
    public DateTime DolaczylUtc { get; private set; }
    public StatusUczestnikaOczekujacego Status { get; private set; }
    public string? SekretSesjiHash { get; private set; }

    private UczestnikOczekujacy() { }

    public static UczestnikOczekujacy Dolacz(Guid wydarzenieId, string nick)
    {
        // The id is generated first so that the same value feeds both Id and the identity string.
        // The N format gives 32 hex digits without hyphens.
        var id = Guid.NewGuid();
        return new UczestnikOczekujacy
        {
            Id = id,
            WydarzenieId = RegulyEncji.WymaganeId(wydarzenieId, "wydarzenia"),
            Nick = RegulyEncji.WymaganyTekst(nick, 40, "Nick"),
            LiveKitIdentity = $"gosc-{id:N}",
            DolaczylUtc = DateTime.UtcNow,
            Status = StatusUczestnikaOczekujacego.Oczekuje
        };
    }

    public void UstawSekretSesji(string sekretSesjiHash)
        => SekretSesjiHash = RegulyEncji.WymaganyTekst(sekretSesjiHash, 1024, "Hash sekretu sesji");

    public void WpuscNaScene()
    {
        if (Status != StatusUczestnikaOczekujacego.Oczekuje)
            throw new NieprawidlowyStanEncjiWyjatek($"Na scene mozna wpuscic tylko oczekujacego uczestnika (status: {Status}).");
        Status = StatusUczestnikaOczekujacego.NaScenie;
    }

    public void ZdejmijZeSceny()
    {
        // A participant who is not on stage is left unchanged, so repeated calls do nothing.
        if (Status == StatusUczestnikaOczekujacego.NaScenie)
            Status = StatusUczestnikaOczekujacego.Oczekuje;
    }

    public void Odrzuc() => Status = StatusUczestnikaOczekujacego.Odrzucony;

    public void Zbanuj() => Status = StatusUczestnikaOczekujacego.Zbanowany;
}
