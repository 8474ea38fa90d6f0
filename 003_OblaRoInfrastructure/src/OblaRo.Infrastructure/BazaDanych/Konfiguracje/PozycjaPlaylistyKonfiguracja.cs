/*
 * Maps playlist entries to PozycjePlaylisty under a uuid key; each row ties a track to an event at
 * a given position.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

public class PozycjaPlaylistyKonfiguracja : IEntityTypeConfiguration<PozycjaPlaylisty>
{
    public void Configure(EntityTypeBuilder<PozycjaPlaylisty> budowniczy)
    {
        budowniczy.ToTable("PozycjePlaylisty");
        budowniczy.HasKey(p => p.Id);

        budowniczy.Property(p => p.WydarzenieId).IsRequired();
        budowniczy.Property(p => p.UtworId).IsRequired();
        budowniczy.Property(p => p.Kolejnosc).IsRequired();

        // The database rejects two entries of one event that both hold Kolejnosc 3, while
        // different events may reuse the same value.
        budowniczy.HasIndex(p => new { p.WydarzenieId, p.Kolejnosc }).IsUnique();
    }
}
