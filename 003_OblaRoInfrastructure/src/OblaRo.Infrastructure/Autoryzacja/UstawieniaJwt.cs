namespace OblaRo.Infrastructure.Autoryzacja;

/// <summary>
/// Ustawienia tokenów JWT. `Sekret` jest domyślnie pusty -- brak konfiguracji kończy się
/// błędem przy tworzeniu generatora tokenów. Czas życia domyślnie 60 minut.
/// </summary>
public class UstawieniaJwt
{
    public string Sekret { get; set; } = string.Empty;
    public string Wydawca { get; set; } = "OblaRo";
    public string Odbiorca { get; set; } = "OblaRoKlienci";
    /// <summary>
    /// Lifetime in whole minutes; the default 60 gives tokens valid for one hour.
    /// </summary>
    public int CzasZyciaMinuty { get; set; } = 60;
}
