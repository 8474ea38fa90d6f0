/*
 * Records one grant of the microphone to a waiting participant. The factory stamps the start time,
 * derives the planned end from the granted seconds, and validates the ids and the host nick
 * through RegulyEncji. Zakoncz later records the actual end.
 */
namespace OblaRo.Domain.Encje;

public class HistoriaMikrofonu
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public Guid UczestnikOczekujacyId { get; private set; }
    public DateTime StartUtc { get; private set; }
    public DateTime KoniecPlanowanyUtc { get; private set; }
    public DateTime? KoniecFaktycznyUtc { get; private set; }
    public int CzasSekundy { get; private set; }
    public string PrzyznalHostNick { get; private set; } = string.Empty;

    private HistoriaMikrofonu() { }

    public static HistoriaMikrofonu Rozpocznij(Guid wydarzenieId, Guid uczestnikOczekujacyId, int czasSekundy, string przyznalHostNick)
    {
        var start = DateTime.UtcNow;
        return new HistoriaMikrofonu
        {
            Id = Guid.NewGuid(),
            WydarzenieId = RegulyEncji.WymaganeId(wydarzenieId, "wydarzenia"),
            UczestnikOczekujacyId = RegulyEncji.WymaganeId(uczestnikOczekujacyId, "uczestnika"),
            StartUtc = start,
            KoniecPlanowanyUtc = start.AddSeconds(RegulyEncji.DodatniCzas(czasSekundy)),
            CzasSekundy = czasSekundy,
            PrzyznalHostNick = RegulyEncji.WymaganyTekst(przyznalHostNick, 64, "Nick hosta")
        };
    }

    /// <summary>
    /// The ??= keeps the first recorded end, so repeated calls do not move it.
    /// </summary>
    public void Zakoncz() => KoniecFaktycznyUtc ??= DateTime.UtcNow;
}
