/*
 * Links a song to an event at a given order index. The factory rejects a negative index and empty
 * ids with NieprawidlowyStanEncjiWyjatek.
 */
using OblaRo.Domain.Wyjatki;

namespace OblaRo.Domain.Encje;

public class PozycjaPlaylisty
{
    public Guid Id { get; private set; }
    public Guid WydarzenieId { get; private set; }
    public Guid UtworId { get; private set; }
    public int Kolejnosc { get; private set; }

    private PozycjaPlaylisty() { }

    public static PozycjaPlaylisty Utworz(Guid wydarzenieId, Guid utworId, int kolejnosc)
    {
        // Zero is accepted, so ordering may start at 0. Uniqueness of the index is not checked
        // here.
        if (kolejnosc < 0)
            throw new NieprawidlowyStanEncjiWyjatek("Kolejnosc nie moze byc ujemna.");
        return new PozycjaPlaylisty
        {
            Id = Guid.NewGuid(),
            WydarzenieId = RegulyEncji.WymaganeId(wydarzenieId, "wydarzenia"),
            UtworId = RegulyEncji.WymaganeId(utworId, "utworu"),
            Kolejnosc = kolejnosc
        };
    }
}
