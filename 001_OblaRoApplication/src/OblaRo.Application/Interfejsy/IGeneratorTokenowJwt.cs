using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

/// <summary>Generuje token JWT dla uwierzytelnionego użytkownika (łączy dane z Domain).</summary>
public interface IGeneratorTokenowJwt
{
    (string Token, DateTime WygasaUtc) Wygeneruj(Uzytkownik uzytkownik);
}
