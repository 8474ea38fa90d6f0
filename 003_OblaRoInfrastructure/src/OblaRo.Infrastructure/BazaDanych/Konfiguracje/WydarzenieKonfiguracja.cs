/*
 * Maps events to the Wydarzenia table, including the stage layout, playback, master volume and
 * active microphone columns. The layout, start position, playback state and volume have database
 * defaults.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;

namespace OblaRo.Infrastructure.BazaDanych.Konfiguracje;

/// <summary>
/// Fluent API mapowania encji `Wydarzenie` wraz z polami audio i mikrofonu.
/// `AktywnyMikrofonUczestnikId` nie jest kluczem obcym do `UczestnikOczekujacy(Id)`;
/// `AktywnyMikrofonKoniecUtc` to zwykła data (UTC) bez dodatkowych ograniczeń.
/// </summary>
public class WydarzenieKonfiguracja : IEntityTypeConfiguration<Wydarzenie>
{
    public void Configure(EntityTypeBuilder<Wydarzenie> budowniczy)
    {
        budowniczy.ToTable("Wydarzenia");
        budowniczy.HasKey(w => w.Id);

        budowniczy.Property(w => w.Nazwa).IsRequired().HasMaxLength(200);
        budowniczy.Property(w => w.Status).IsRequired().HasConversion<string>().HasMaxLength(16);
        budowniczy.Property(w => w.UtworzoneUtc).IsRequired();

        // EF Core leaves a property with a database default out of an INSERT when it holds the CLR
        // default value. An event created with the enum's zero member is therefore stored with
        // Grid4 from the database.
        budowniczy.Property(w => w.UkladSceny).IsRequired().HasConversion<string>().HasMaxLength(32)
            .HasDefaultValue(UkladSceny.Grid4);
        budowniczy.Property(w => w.UtworId);
        budowniczy.Property(w => w.PozycjaPlaylistyId);
        budowniczy.Property(w => w.CzasStartuUtc);
        budowniczy.Property(w => w.PozycjaStartowaMs).IsRequired().HasDefaultValue(0);
        budowniczy.Property(w => w.StanOdtwarzania).IsRequired().HasConversion<string>().HasMaxLength(16)
            .HasDefaultValue(StanOdtwarzania.Zatrzymany);
        // The same rule applies here: inserting an event with a volume of 0 stores 0.9 instead.
        budowniczy.Property(w => w.GlosnoscMaster).IsRequired().HasDefaultValue(0.9f);

        budowniczy.Property(w => w.AktywnyMikrofonUczestnikId);
        budowniczy.Property(w => w.AktywnyMikrofonKoniecUtc);
    }
}
