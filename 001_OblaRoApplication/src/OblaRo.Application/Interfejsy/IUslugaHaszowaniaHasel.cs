/*
 * Password hashing contract plus the three-way verification result it returns.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public enum WynikWeryfikacjiHasla
{
    Niepoprawne,
    Poprawne,
    /// <summary>
    /// Marks a correct password whose stored hash is flagged for rehashing.
    /// </summary>
    PoprawneWymagaRehaszowania
}

public interface IUslugaHaszowaniaHasel
{
    string Haszuj(Uzytkownik uzytkownik, string hasloJawne);
    WynikWeryfikacjiHasla Weryfikuj(Uzytkownik uzytkownik, string hasloHash, string hasloJawne);
}
