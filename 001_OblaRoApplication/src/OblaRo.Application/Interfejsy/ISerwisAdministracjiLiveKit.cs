namespace OblaRo.Application.Interfejsy;

/// <summary>
/// Each call targets one participant by identity within one named room, and each can be cancelled.
/// </summary>
public interface ISerwisAdministracjiLiveKit
{
    /// <summary>
    /// Ustawia przez LiveKit stan mikrofonu uczestnika w podanym pokoju.
    /// </summary>
    Task UstawUprawnieniaMikrofonuAsync(string identity, string nazwaPokoju, bool mikrofonWlaczony, CancellationToken token = default);

    /// <summary>
    /// Odbiera uczestnikowi uprawnienia sceny w podanym pokoju.
    /// </summary>
    Task OdbierzUprawnieniaScenyAsync(string identity, string nazwaPokoju, CancellationToken token = default);
}
