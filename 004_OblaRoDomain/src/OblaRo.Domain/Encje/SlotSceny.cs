/*
 * One numbered stage slot of an event, holding at most one waiting participant's id. Przypisz
 * fills it, replacing any previous holder, and Zwolnij empties it.
 */
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

public class SlotSceny
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public int NumerSlotu { get; private set; }
    public Guid? UczestnikOczekujacyId { get; private set; }

    private SlotSceny() { }

    public static SlotSceny Utworz(Guid wydarzenieId, int numerSlotu)
    {
        // Numbers start at 1, matching RejestrSlotowSceny. The upper bound for each layout is not
        // checked here.
        if (numerSlotu < 1)
            throw new NieprawidlowyStanEncjiWyjatek("Numer slotu musi byc dodatni.");
        return new SlotSceny { Id = Guid.NewGuid(), WydarzenieId = RegulyEncji.WymaganeId(wydarzenieId, "wydarzenia"), NumerSlotu = numerSlotu };
    }

    public void Przypisz(Guid uczestnikId) => UczestnikOczekujacyId = RegulyEncji.WymaganeId(uczestnikId, "uczestnika");

    public void Zwolnij() => UczestnikOczekujacyId = null;
}
