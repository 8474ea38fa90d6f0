namespace OblaRo.Infrastructure.Autoryzacja;

/// <summary>
/// Progi i czas trwania blokady konta po serii nieudanych logowań. `MaksymalnaLiczbaProb` --
/// liczba kolejnych nieudanych prób (domyślnie 5); `CzasBlokadySekund` -- czas blokady
/// konta po przekroczeniu progu.
/// </summary>
public class UstawieniaBlokadyLogowania
{
    public int MaksymalnaLiczbaProb { get; set; } = 5;
    /// <summary>
    /// Whole seconds only; a lock shorter than one second cannot be set here.
    /// </summary>
    public int CzasBlokadySekund { get; set; } = 900; // 15 minut
}
