/*
 * Creates random session secrets for waiting participants, then hashes and verifies them with
 * PasswordHasher. The hasher's three outcomes map onto WynikWeryfikacjiHasla, and any unknown
 * result is treated as a mismatch.
 */
using Microsoft.AspNetCore.Identity;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.Autoryzacja;

/// <summary>
/// Session secret hashing: same technique as `UslugaHaszowaniaHasel` (`PasswordHasher`),
/// but over `UczestnikOczekujacy` rather than `Uzytkownik`. `WygenerujSekret` returns a
/// 32-byte random secret encoded as base64url.
/// </summary>
public class UslugaHaszowaniaSekretowSesji : IUslugaHaszowaniaSekretowSesji
{
    /// <summary>
    /// 32 random bytes give 256 bits of entropy, which ZakodujBase64Url turns into a 43-character
    /// string.
    /// </summary>
    private const int DlugoscSekretuBajty = 32;
    private readonly PasswordHasher<UczestnikOczekujacy> _hasher = new();

    /// <inheritdoc />
    public string WygenerujSekret() =>
        ZakodujBase64Url(System.Security.Cryptography.RandomNumberGenerator.GetBytes(DlugoscSekretuBajty));

    /// <inheritdoc />
    public string Haszuj(UczestnikOczekujacy uczestnik, string sekretJawny) =>
        _hasher.HashPassword(uczestnik, sekretJawny);

    /// <inheritdoc />
    public WynikWeryfikacjiHasla Weryfikuj(UczestnikOczekujacy uczestnik, string sekretHash, string sekretJawny) =>
        _hasher.VerifyHashedPassword(uczestnik, sekretHash, sekretJawny) switch
        {
            PasswordVerificationResult.Failed => WynikWeryfikacjiHasla.Niepoprawne,
            PasswordVerificationResult.Success => WynikWeryfikacjiHasla.Poprawne,
            PasswordVerificationResult.SuccessRehashNeeded => WynikWeryfikacjiHasla.PoprawneWymagaRehaszowania,
            _ => WynikWeryfikacjiHasla.Niepoprawne,
        };

    /// <summary>
    /// Standard base64 of 32 bytes is 44 characters ending in one '='. Dropping the padding and
    /// swapping '+' and '/' for '-' and '_' gives 43 characters, none of which need escaping in
    /// URLs.
    /// </summary>
    private static string ZakodujBase64Url(byte[] bajty) =>
        Convert.ToBase64String(bajty).TrimEnd('=').Replace('+', '-').Replace('/', '_');
}
