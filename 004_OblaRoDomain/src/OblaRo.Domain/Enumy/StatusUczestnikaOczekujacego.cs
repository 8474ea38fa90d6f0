/*
 * Waiting participant status; Oczekuje is both the default and the factory's initial value.
 */
namespace OblaRo.Domain.Enumy;

public enum StatusUczestnikaOczekujacego
{
    Oczekuje,
    NaScenie,
    Odrzucony,
    Zbanowany
}
