/*
 * User account with a role, an optional password hash, a ban flag and a login lockout.
 * ZanotujNieudaneLogowanie sets the lockout after too many failures, and CzyZablokowany checks it
 * against a given time. ZanotujUdaneLogowanie clears both the counter and the lock.
 */
using OblaRo.Domain.Enumy;

namespace OblaRo.Domain.Encje;

public class Uzytkownik
{
    public Guid Id { get; private set; }
    public string Nick { get; private set; } = string.Empty;
    public string? HasloHash { get; private set; }
    public RolaUzytkownika Rola { get; private set; }
    public DateTime UtworzonyUtc { get; private set; }
    public bool Zbanowany { get; private set; }
    public int NieudaneProbyLogowania { get; private set; }
    public DateTime? ZablokowanyDoUtc { get; private set; }

    private Uzytkownik() { }

    public static Uzytkownik Utworz(string nick, RolaUzytkownika rola) => new()
    {
        Id = Guid.NewGuid(),
        Nick = RegulyEncji.WymaganyTekst(nick, 64, "Nick"),
        Rola = rola,
        UtworzonyUtc = DateTime.UtcNow
    };

    public void UstawHasloHash(string hasloHash) => HasloHash = RegulyEncji.WymaganyTekst(hasloHash, 1024, "Hash hasla");

    public void Zbanuj() => Zbanowany = true;

    /// <summary>
    /// The lock ends exactly at ZablokowanyDoUtc. Without a lock the method returns false.
    /// </summary>
    public bool CzyZablokowany(DateTime terazUtc) => ZablokowanyDoUtc is { } doKiedy && doKiedy > terazUtc;

    // Po wygasnieciu blokady licznik startuje od zera; osiagniecie progu blokuje konto na czasBlokady.
    public void ZanotujNieudaneLogowanie(int maksymalnaLiczbaProb, TimeSpan czasBlokady)
    {
        var teraz = DateTime.UtcNow;
        // Example: with a limit of 3 and the lock expired, the counter resets to 0 and this
        // failure makes it 1, so no new lock is set.
        if (ZablokowanyDoUtc is { } doKiedy && doKiedy <= teraz)
        {
            NieudaneProbyLogowania = 0;
            ZablokowanyDoUtc = null;
        }

        NieudaneProbyLogowania++;
        // Failures during an active lock keep counting, and each one pushes the lock end further
        // out from now.
        if (NieudaneProbyLogowania >= maksymalnaLiczbaProb)
            ZablokowanyDoUtc = teraz.Add(czasBlokady);
    }

    public void ZanotujUdaneLogowanie()
    {
        NieudaneProbyLogowania = 0;
        ZablokowanyDoUtc = null;
    }
}
