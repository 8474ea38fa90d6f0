/*
 * Builds and signs a JWT for a user. The constructor reads the options once and rejects a missing
 * or short secret. Each Wygeneruj call then computes the expiry, packs the user's id, nick and
 * role into claims, signs them with HMAC-SHA256, and returns the compact token together with its
 * expiry.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using OblaRo.Application.Interfejsy;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.Autoryzacja;

/// <summary>
/// HS256 tokens signed with the symmetric `Jwt:Sekret`. The constructor validates the
/// secret (non-empty, at least 32 bytes so HMAC-SHA256's 256-bit key requirement is
/// actually met) so a misconfigured deployment fails immediately at startup rather
/// than at the first login call.
/// </summary>
public class GeneratorTokenowJwt : IGeneratorTokenowJwt
{
    private readonly UstawieniaJwt _ustawienia;

    public GeneratorTokenowJwt(IOptions<UstawieniaJwt> ustawienia)
    {
        // The options are read once here, and every later Wygeneruj call uses this same snapshot.
        _ustawienia = ustawienia.Value;
        if (string.IsNullOrWhiteSpace(_ustawienia.Sekret))
        {
            throw new InvalidOperationException(
                "Brak ustawienia 'Jwt:Sekret' w konfiguracji -- uzupelnij appsettings przed startem API.");
        }
        // The limit counts UTF-8 bytes, not characters, so 32 ASCII characters pass and so do 16
        // two-byte characters such as accented letters.
        if (Encoding.UTF8.GetByteCount(_ustawienia.Sekret) < 32)
        {
            throw new InvalidOperationException(
                "Ustawienie 'Jwt:Sekret' jest za krotkie -- HMAC-SHA256 wymaga co najmniej 32 znakow (256 bitow).");
        }
    }

    /// <inheritdoc />
    public (string Token, DateTime WygasaUtc) Wygeneruj(Uzytkownik uzytkownik)
    {
        // The expiry is computed once, so the token's expiry and the returned value come from the
        // same instant; with the default 60 minutes, a call at 12:00 UTC yields 13:00 UTC.
        var wygasa = DateTime.UtcNow.AddMinutes(_ustawienia.CzasZyciaMinuty);
        // The user id goes into both sub and NameIdentifier, and the role is the enum member's
        // name. A fresh GUID as jti makes two tokens for the same user differ even when they are
        // issued together.
        var claims = new[]
        {
            new Claim(JwtRegisteredClaimNames.Sub, uzytkownik.Id.ToString()),
            new Claim(ClaimTypes.NameIdentifier, uzytkownik.Id.ToString()),
            new Claim(ClaimTypes.Name, uzytkownik.Nick),
            new Claim(ClaimTypes.Role, uzytkownik.Rola.ToString()),
            new Claim(JwtRegisteredClaimNames.Jti, Guid.NewGuid().ToString()),
        };

        var klucz = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_ustawienia.Sekret));
        var poswiadczenia = new SigningCredentials(klucz, SecurityAlgorithms.HmacSha256);
        var token = new JwtSecurityToken(
            issuer: _ustawienia.Wydawca,
            audience: _ustawienia.Odbiorca,
            claims: claims,
            notBefore: null,
            expires: wygasa,
            signingCredentials: poswiadczenia);

        return (new JwtSecurityTokenHandler().WriteToken(token), wygasa);
    }
}
