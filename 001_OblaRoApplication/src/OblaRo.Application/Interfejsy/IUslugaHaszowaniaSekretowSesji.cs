/*
 * Generates a plain session secret, hashes it per waiting participant and verifies it, reusing
 * WynikWeryfikacjiHasla.
 */
using OblaRo.Domain.Encje;

namespace OblaRo.Application.Interfejsy;

public interface IUslugaHaszowaniaSekretowSesji
{
    string WygenerujSekret();
    string Haszuj(UczestnikOczekujacy uczestnik, string sekretJawny);
    WynikWeryfikacjiHasla Weryfikuj(UczestnikOczekujacy uczestnik, string sekretHash, string sekretJawny);
}
