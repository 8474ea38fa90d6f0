namespace OblaRo.Domain.Wyjatki;

/// <summary>Bazowy wyjatek regul domeny; serwisy zamieniaja go na nieudany WynikOperacji.</summary>
public class WyjatekDomenowy : Exception
{
    public WyjatekDomenowy(string komunikat) : base(komunikat) { }
}
