// Warstwa aplikacji – komendy.
using System;

namespace OblaRo.Application.Komendy;

/// <summary>Tworzy nowe wydarzenie o podanej nazwie.</summary>
public sealed record UtworzWydarzenieKomenda(string Nazwa);

/// <summary>Dołączenie do wydarzenia pod podanym nickiem.</summary>
public sealed record DolaczKomenda(string Nick);

/// <summary>Dodaje utwór: tytuł, wykonawca, adres i czas trwania w milisekundach.</summary>
public sealed record DodajUtworKomenda(string Tytul, string Wykonawca, string Url, int CzasTrwaniaMs);

/// <summary>Przypisuje uczestnika do slotu.</summary>
public sealed record PrzypiszSlotKomenda(Guid UczestnikId);

/// <summary>Token sceny dla uczestnika, z podanym sekretem.</summary>
public sealed record TokenScenyKomenda(Guid UczestnikId, string Sekret);

/// <summary>Odtworzenie utworu o podanym (opcjonalnym) identyfikatorze.</summary>
public sealed record OdtworzKomenda(Guid? UtworId);

/// <summary>Ustawia głośność.</summary>
public sealed record UstawGlosnoscKomenda(float Wartosc);

/// <summary>Dodaje utwór do playlisty.</summary>
public sealed record DodajDoPlaylistyKomenda(Guid UtworId);

/// <summary>Przyznaje mikrofon na podany czas w sekundach.</summary>
public sealed record PrzyznajMikrofonKomenda(int CzasSekundy);

/// <summary>Dołączenie do czatu pod podanym nickiem.</summary>
public sealed record DolaczDoCzatuKomenda(string Nick);

/// <summary>Uczestnik czatu wysyła wiadomość.</summary>
public sealed record WyslijWiadomoscKomenda(Guid UczestnikCzatuId, string Tresc);
