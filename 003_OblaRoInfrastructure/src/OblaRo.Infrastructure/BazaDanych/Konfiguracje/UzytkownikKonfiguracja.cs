/*
 * Maps users to the Uzytkownicy table, keeping nicks unique and storing the role as text alongside
 * the failed-login counter and lockout end.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

public class UzytkownikKonfiguracja : IEntityTypeConfiguration<Uzytkownik>
{
    public void Configure(EntityTypeBuilder<Uzytkownik> budowniczy)
    {
        budowniczy.ToTable("Uzytkownicy");
        budowniczy.HasKey(u => u.Id);

        budowniczy.Property(u => u.Nick).IsRequired().HasMaxLength(64);
        // The unique index makes the database reject a second user with the same nick, so the save
        // fails instead of creating a duplicate.
        budowniczy.HasIndex(u => u.Nick).IsUnique();

        budowniczy.Property(u => u.HasloHash).HasMaxLength(1024);
        budowniczy.Property(u => u.Rola).IsRequired().HasConversion<string>().HasMaxLength(32);
        budowniczy.Property(u => u.UtworzonyUtc).IsRequired();
        budowniczy.Property(u => u.Zbanowany).IsRequired();
        budowniczy.Property(u => u.NieudaneProbyLogowania).IsRequired();
        budowniczy.Property(u => u.ZablokowanyDoUtc);
    }
}
