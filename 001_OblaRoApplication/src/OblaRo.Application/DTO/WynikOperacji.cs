/*
 * Carries an operation's outcome as a Sukces flag plus optional Blad text, and a generic subclass
 * adds a Dane payload; instances are built through static factories.
 */
namespace OblaRo.Application.DTO;

/// <summary>Jednolity wynik operacji (zamiast wyjątków/rzutowania na kontroler).</summary>
public class WynikOperacji
{
    public bool Sukces { get; }
    public string? Blad { get; }

    protected WynikOperacji(bool sukces, string? blad)
    {
        Sukces = sukces;
        Blad = blad;
    }

    public static WynikOperacji Ok() => new(true, null);
    public static WynikOperacji Niepowodzenie(string blad) => new(false, blad);
}

public sealed class WynikOperacji<T> : WynikOperacji
{
    public T? Dane { get; }

    private WynikOperacji(bool sukces, T? dane, string? blad) : base(sukces, blad)
    {
        Dane = dane;
    }

    public static WynikOperacji<T> Ok(T dane) => new(true, dane, null);
    /// <summary>
    /// The new modifier hides the base factory, so a failure requested through the generic type
    /// stays typed, with Dane left at default.
    /// </summary>
    public static new WynikOperacji<T> Niepowodzenie(string blad) => new(false, default, blad);
}
