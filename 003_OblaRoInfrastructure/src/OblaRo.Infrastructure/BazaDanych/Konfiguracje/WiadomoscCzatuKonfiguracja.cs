/*
 * Maps chat messages to the WiadomosciCzatu table, capping content at 500 characters and adding
 * two composite indexes that both end with the send time.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

/// <summary>
/// Fluent API mapowania wiadomości czatu. `NadawcaTozsamoscId` -- identyfikator nadawcy --
/// ma własny indeks złożony z `WyslanoUtc`, tak jak `WydarzenieId`.
/// </summary>
public class WiadomoscCzatuKonfiguracja : IEntityTypeConfiguration<WiadomoscCzatu>
{
    public void Configure(EntityTypeBuilder<WiadomoscCzatu> budowniczy)
    {
        budowniczy.ToTable("WiadomosciCzatu");
        budowniczy.HasKey(w => w.Id);

        budowniczy.Property(w => w.WydarzenieId).IsRequired();
        budowniczy.Property(w => w.NadawcaTozsamoscId).IsRequired();
        budowniczy.Property(w => w.Nick).IsRequired().HasMaxLength(40);
        budowniczy.Property(w => w.Tresc).IsRequired().HasMaxLength(500);
        budowniczy.Property(w => w.WyslanoUtc).IsRequired();
        budowniczy.Property(w => w.Usunieta).IsRequired();

        // The event id leads this index, so reading one event's messages in send order can use it,
        // but a query that filters only on WyslanoUtc cannot seek on it.
        budowniczy.HasIndex(w => new { w.WydarzenieId, w.WyslanoUtc });
        budowniczy.HasIndex(w => new { w.NadawcaTozsamoscId, w.WyslanoUtc });
    }
}
