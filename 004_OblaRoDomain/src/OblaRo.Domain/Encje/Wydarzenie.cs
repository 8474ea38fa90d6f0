/*
 * Event aggregate holding the live status, stage layout, music playback and the single active
 * microphone. Playback stores a start position plus the moment it last started, so while Odtwarza
 * the current position is PozycjaStartowaMs plus the elapsed time. Wstrzymaj folds the elapsed
 * time into the position, and Wznow restarts the clock. The microphone must be taken back with
 * OdbierzMikrofon before it can be granted again.
 */
using OblaRo.Domain.Enumy;
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

public class Wydarzenie
{
    public Guid Id { get; private set; }
    public string Nazwa { get; private set; } = string.Empty;
    public StatusWydarzenia Status { get; private set; }
    public DateTime UtworzoneUtc { get; private set; }
    public UkladSceny UkladSceny { get; private set; }

    public Guid? UtworId { get; private set; }
    public Guid? PozycjaPlaylistyId { get; private set; }
    public DateTime? CzasStartuUtc { get; private set; }
    public int PozycjaStartowaMs { get; private set; }
    public StanOdtwarzania StanOdtwarzania { get; private set; }
    /// <summary>
    /// Starts at 0.9. UstawGlosnosc keeps it within 0 to 1 inclusive.
    /// </summary>
    public float GlosnoscMaster { get; private set; } = 0.9f;

    public Guid? AktywnyMikrofonUczestnikId { get; private set; }
    public DateTime? AktywnyMikrofonKoniecUtc { get; private set; }

    private Wydarzenie() { }

    public static Wydarzenie Utworz(string nazwa) => new()
    {
        Id = Guid.NewGuid(),
        Nazwa = RegulyEncji.WymaganyTekst(nazwa, 200, "Nazwa wydarzenia"),
        Status = StatusWydarzenia.Offline,
        UtworzoneUtc = DateTime.UtcNow
    };

    public void PrzejdzNaLive() => Status = StatusWydarzenia.Live;

    public void PrzejdzNaOffline() => Status = StatusWydarzenia.Offline;

    public void ZmienUklad(UkladSceny uklad) => UkladSceny = uklad;

    public void PrzyznajMikrofon(Guid uczestnikId, int czasSekundy)
    {
        // The return values are discarded; these calls only throw on an empty id or non-positive
        // seconds.
        RegulyEncji.WymaganeId(uczestnikId, "uczestnika");
        RegulyEncji.DodatniCzas(czasSekundy);
        if (AktywnyMikrofonUczestnikId is not null)
            throw new NieprawidlowyStanEncjiWyjatek("Mikrofon jest juz przyznany innemu uczestnikowi.");

        AktywnyMikrofonUczestnikId = uczestnikId;
        // Only the planned end is stored; nothing in this class releases the microphone when that
        // time passes.
        AktywnyMikrofonKoniecUtc = DateTime.UtcNow.AddSeconds(czasSekundy);
    }

    public void OdbierzMikrofon()
    {
        AktywnyMikrofonUczestnikId = null;
        AktywnyMikrofonKoniecUtc = null;
    }

    public void OdtworzOd(Guid utworId, int pozycjaMs, Guid? pozycjaPlaylistyId = null)
    {
        RegulyEncji.WymaganeId(utworId, "utworu");
        if (pozycjaMs < 0)
            throw new NieprawidlowyStanEncjiWyjatek("Pozycja startowa nie moze byc ujemna.");

        UtworId = utworId;
        // Passing no playlist position clears any previous one.
        PozycjaPlaylistyId = pozycjaPlaylistyId;
        PozycjaStartowaMs = pozycjaMs;
        CzasStartuUtc = DateTime.UtcNow;
        StanOdtwarzania = StanOdtwarzania.Odtwarza;
    }

    // Zapamietuje pozycje, do ktorej utwor dogral od ostatniego startu.
    public void Wstrzymaj()
    {
        // Calling this when not playing does nothing, so elapsed time is never added twice.
        if (StanOdtwarzania != StanOdtwarzania.Odtwarza)
            return;

        if (CzasStartuUtc is { } start)
            PozycjaStartowaMs += (int)(DateTime.UtcNow - start).TotalMilliseconds;
        CzasStartuUtc = null;
        StanOdtwarzania = StanOdtwarzania.Wstrzymany;
    }

    public void Wznow()
    {
        if (StanOdtwarzania != StanOdtwarzania.Wstrzymany)
            return;

        // Only the clock restarts. PozycjaStartowaMs already holds the paused position, and the
        // song stays the same.
        CzasStartuUtc = DateTime.UtcNow;
        StanOdtwarzania = StanOdtwarzania.Odtwarza;
    }

    public void Zatrzymaj()
    {
        // Clears every playback field, so a later Wznow does nothing until OdtworzOd is called
        // again.
        UtworId = null;
        PozycjaPlaylistyId = null;
        CzasStartuUtc = null;
        PozycjaStartowaMs = 0;
        StanOdtwarzania = StanOdtwarzania.Zatrzymany;
    }

    public void UstawGlosnosc(float wartosc)
    {
        if (wartosc < 0f || wartosc > 1f)
            throw new NieprawidlowyStanEncjiWyjatek("Glosnosc musi byc w zakresie 0.0-1.0.");
        GlosnoscMaster = wartosc;
    }
}
