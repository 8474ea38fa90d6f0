/*
 * Music contract with two groups: library and playlist operations returning UtworDto or lists, and
 * playback controls that each return the resulting StanMuzykiDto inside WynikOperacji. Playlist
 * edits return a list of PozycjaPlaylistyDto rather than the single changed entry.
 */
using OblaRo.Application.DTO;
using OblaRo.Application.Komendy;

namespace OblaRo.Application.Interfejsy;

public interface ISerwisMuzyki
{
    Task<WynikOperacji<UtworDto>> DodajUtworAsync(DodajUtworKomenda komenda, CancellationToken token = default);
    Task<WynikOperacji<List<UtworDto>>> PobierzUtworyAsync(CancellationToken token = default);
    /// <summary>
    /// Adding takes a utworId but removal takes a pozycjaId, so removal targets a playlist entry,
    /// not a track.
    /// </summary>
    Task<WynikOperacji<List<PozycjaPlaylistyDto>>> DodajDoPlaylistyAsync(Guid utworId, CancellationToken token = default);
    Task<WynikOperacji<List<PozycjaPlaylistyDto>>> UsunZPlaylistyAsync(Guid pozycjaId, CancellationToken token = default);
    Task<WynikOperacji<List<PozycjaPlaylistyDto>>> PobierzPlaylisteAsync(CancellationToken token = default);

    Task<WynikOperacji<StanMuzykiDto>> PobierzStanAsync(CancellationToken token = default);
    /// <summary>
    /// utworId is nullable here.
    /// </summary>
    Task<WynikOperacji<StanMuzykiDto>> OdtworzAsync(Guid? utworId, CancellationToken token = default);
    Task<WynikOperacji<StanMuzykiDto>> WstrzymajAsync(CancellationToken token = default);
    Task<WynikOperacji<StanMuzykiDto>> NastepnyAsync(CancellationToken token = default);
    Task<WynikOperacji<StanMuzykiDto>> PoprzedniAsync(CancellationToken token = default);
    /// <summary>
    /// Volume is a float; this contract sets no range.
    /// </summary>
    Task<WynikOperacji<StanMuzykiDto>> UstawGlosnoscAsync(float wartosc, CancellationToken token = default);
}
