/*
 * Maps stage slots to SlotySceny; each row numbers a slot within an event and may reference a
 * waiting participant.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

public class SlotScenyKonfiguracja : IEntityTypeConfiguration<SlotSceny>
{
    public void Configure(EntityTypeBuilder<SlotSceny> budowniczy)
    {
        budowniczy.ToTable("SlotySceny");
        budowniczy.HasKey(s => s.Id);

        budowniczy.Property(s => s.WydarzenieId).IsRequired();
        budowniczy.Property(s => s.NumerSlotu).IsRequired();
        budowniczy.Property(s => s.UczestnikOczekujacyId);

        // The database rejects a second row with the same event and slot number, for example slot
        // 2 twice for one event.
        budowniczy.HasIndex(s => new { s.WydarzenieId, s.NumerSlotu }).IsUnique();
    }
}
