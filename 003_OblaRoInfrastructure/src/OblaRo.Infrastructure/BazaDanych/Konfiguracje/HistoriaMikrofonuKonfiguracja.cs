/*
 * Maps microphone history records to the HistoriaMikrofonu table as the context builds its model.
 * Every column is required except KoniecFaktycznyUtc, which may stay null.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

public class HistoriaMikrofonuKonfiguracja : IEntityTypeConfiguration<HistoriaMikrofonu>
{
    public void Configure(EntityTypeBuilder<HistoriaMikrofonu> budowniczy)
    {
        budowniczy.ToTable("HistoriaMikrofonu");
        budowniczy.HasKey(h => h.Id);

        budowniczy.Property(h => h.WydarzenieId).IsRequired();
        budowniczy.Property(h => h.UczestnikOczekujacyId).IsRequired();
        budowniczy.Property(h => h.StartUtc).IsRequired();
        budowniczy.Property(h => h.KoniecPlanowanyUtc).IsRequired();
        budowniczy.Property(h => h.KoniecFaktycznyUtc);
        budowniczy.Property(h => h.CzasSekundy).IsRequired();
        budowniczy.Property(h => h.PrzyznalHostNick).IsRequired().HasMaxLength(64);

        // Column order matters here. The index serves lookups by event alone, or by event and
        // waiting participant together, but not by participant alone.
        budowniczy.HasIndex(h => new { h.WydarzenieId, h.UczestnikOczekujacyId });
    }
}
