namespace OblaRo.Application.Interfejsy;

/// <summary>Zapisuje transakcyjnie wszystkie zmiany zebrane w repozytoriach.</summary>
public interface IJednostkaPracy
{
    /// <summary>
    /// Repository Dodaj/Usun calls are not persisted until this runs.
    /// </summary>
    Task<int> ZapiszZmianyAsync(CancellationToken token = default);
}
