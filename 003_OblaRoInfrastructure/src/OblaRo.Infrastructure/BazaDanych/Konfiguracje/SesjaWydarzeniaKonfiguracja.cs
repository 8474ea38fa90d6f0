/*
 * Maps event sessions to SesjeWydarzen, each holding an event, a host and a start time;
 * ZakonczonoUtc is the only optional column.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

public class SesjaWydarzeniaKonfiguracja : IEntityTypeConfiguration<SesjaWydarzenia>
{
    public void Configure(EntityTypeBuilder<SesjaWydarzenia> budowniczy)
    {
        budowniczy.ToTable("SesjeWydarzen");
        budowniczy.HasKey(s => s.Id);

        budowniczy.Property(s => s.WydarzenieId).IsRequired();
        budowniczy.Property(s => s.HostId).IsRequired();
        budowniczy.Property(s => s.RozpoczetoUtc).IsRequired();
        budowniczy.Property(s => s.ZakonczonoUtc);

        // The index is not unique, so one event may have many session rows, and fetching them by
        // event is served from it.
        budowniczy.HasIndex(s => s.WydarzenieId);
    }
}
