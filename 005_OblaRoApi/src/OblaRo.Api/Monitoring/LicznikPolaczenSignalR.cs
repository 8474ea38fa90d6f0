using System.Collections.Concurrent;

namespace OblaRo.Api.Monitoring;

/// <summary>
/// Licznik otwartych polaczen SignalR (bezpieczny watkowo). Kazde polaczenie ogladajace impreze jest widzem;
/// polaczenia, ktore dolaczyly do grupy hosta, liczone sa dodatkowo jako host.
/// </summary>
public sealed class LicznikPolaczenSignalR
{
    // Klucz: identyfikator polaczenia; wartosc: czy polaczenie nalezy do grupy hosta.
    private readonly ConcurrentDictionary<string, bool> _polaczenia = new();

    public int LiczbaPolaczenOgolem => _polaczenia.Count;

    public int LiczbaPolaczenWidzowie => _polaczenia.Count;

    public int LiczbaPolaczenHost => _polaczenia.Values.Count(czyHost => czyHost);

    public void Polaczono(string idPolaczenia) => _polaczenia.TryAdd(idPolaczenia, false);

    public void DolaczylDoGrupyHosta(string idPolaczenia) => _polaczenia.TryUpdate(idPolaczenia, true, false);

    public void Rozlaczono(string idPolaczenia) => _polaczenia.TryRemove(idPolaczenia, out _);
}
