/*
 * Maps waiting participants to the UczestnicyOczekujacy table, with length limits on the text
 * columns, the status stored as text, and a non-unique index on the event id so one event can have
 * many participants.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

/// <summary>
/// Fluent API mapowania uczestnika oczekującego. `WydarzenieId` ma własny indeks.
/// </summary>
public class UczestnikOczekujacyKonfiguracja : IEntityTypeConfiguration<UczestnikOczekujacy>
{
    public void Configure(EntityTypeBuilder<UczestnikOczekujacy> budowniczy)
    {
        budowniczy.ToTable("UczestnicyOczekujacy");
        budowniczy.HasKey(u => u.Id);

        budowniczy.Property(u => u.WydarzenieId).IsRequired();
        budowniczy.Property(u => u.Nick).IsRequired().HasMaxLength(40);
        budowniczy.Property(u => u.LiveKitIdentity).IsRequired().HasMaxLength(128);
        budowniczy.Property(u => u.DolaczylUtc).IsRequired();
        // Status is saved as the enum member's name, so renaming a member stops existing rows from
        // being read, and every name must fit in 16 characters.
        budowniczy.Property(u => u.Status).IsRequired().HasConversion<string>().HasMaxLength(16);
        budowniczy.Property(u => u.SekretSesjiHash).HasMaxLength(1_024);

        budowniczy.HasIndex(u => u.WydarzenieId);
    }
}
