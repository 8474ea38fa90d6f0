/*
 * Maps chat participants to UczestnicyCzatu, storing per event a nick, a join time and the muted
 * and banned flags.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

public class UczestnikCzatuKonfiguracja : IEntityTypeConfiguration<UczestnikCzatu>
{
    public void Configure(EntityTypeBuilder<UczestnikCzatu> budowniczy)
    {
        budowniczy.ToTable("UczestnicyCzatu");
        budowniczy.HasKey(u => u.Id);

        budowniczy.Property(u => u.WydarzenieId).IsRequired();
        // The column becomes character varying(40), so a 41-character nick fails in the database
        // on save.
        budowniczy.Property(u => u.Nick).IsRequired().HasMaxLength(40);
        budowniczy.Property(u => u.DolaczylUtc).IsRequired();
        budowniczy.Property(u => u.Wyciszony).IsRequired();
        budowniczy.Property(u => u.Zbanowany).IsRequired();

        budowniczy.HasIndex(u => u.WydarzenieId);
    }
}
