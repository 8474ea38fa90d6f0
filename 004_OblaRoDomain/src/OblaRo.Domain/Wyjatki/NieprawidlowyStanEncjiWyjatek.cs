namespace OblaRo.Domain.Wyjatki;

/// <summary>Encja odrzuca dane lub przejscie stanu, ktore lamie jej reguly.</summary>
public class NieprawidlowyStanEncjiWyjatek : WyjatekDomenowy
{
    public NieprawidlowyStanEncjiWyjatek(string komunikat) : base(komunikat) { }
}
