using Microsoft.AspNetCore.Identity;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.Autoryzacja;

/// <summary>
/// Password hashing with `Microsoft.AspNetCore.Identity.PasswordHasher` (PBKDF2 with a
/// unique per-password salt encoded in the hash string). Clear text never leaves this
/// class; the Application layer only sees the opaque hash string. `Weryfikuj` returns
/// `Niepoprawne` on a wrong password; this class does not count failed attempts.
/// </summary>
public class UslugaHaszowaniaHasel : IUslugaHaszowaniaHasel
{
    private readonly PasswordHasher<Uzytkownik> _hasher = new();

    /// <inheritdoc />
    public string Haszuj(Uzytkownik uzytkownik, string hasloJawne) =>
        _hasher.HashPassword(uzytkownik, hasloJawne);

    /// <inheritdoc />
    public WynikWeryfikacjiHasla Weryfikuj(Uzytkownik uzytkownik, string hasloHash, string hasloJawne) =>
        _hasher.VerifyHashedPassword(uzytkownik, hasloHash, hasloJawne) switch
        {
            PasswordVerificationResult.Failed => WynikWeryfikacjiHasla.Niepoprawne,
            PasswordVerificationResult.Success => WynikWeryfikacjiHasla.Poprawne,
            PasswordVerificationResult.SuccessRehashNeeded => WynikWeryfikacjiHasla.PoprawneWymagaRehaszowania,
            _ => WynikWeryfikacjiHasla.Niepoprawne,
        };
}
