using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

/// <summary>
/// Fluent API mapowania encji `Utwor`. Encja nie ma kluczy obcych do `Wydarzenie`
/// ani `Uzytkownik` (kolumna `UtworId` w `Wydarzenie` nie jest kluczem obcym).
/// </summary>
public class UtworKonfiguracja : IEntityTypeConfiguration<Utwor>
{
    public void Configure(EntityTypeBuilder<Utwor> budowniczy)
    {
        budowniczy.ToTable("Utwory");
        budowniczy.HasKey(u => u.Id);

        // Title and performer share the 200-character limit, and Url allows up to 2048.
        budowniczy.Property(u => u.Tytul).IsRequired().HasMaxLength(200);
        budowniczy.Property(u => u.Wykonawca).HasMaxLength(200);
        budowniczy.Property(u => u.Url).IsRequired().HasMaxLength(2_048);
        // Duration in milliseconds: a 3 min 30 s track is stored as 210000.
        budowniczy.Property(u => u.CzasTrwaniaMs).IsRequired();
    }
}
