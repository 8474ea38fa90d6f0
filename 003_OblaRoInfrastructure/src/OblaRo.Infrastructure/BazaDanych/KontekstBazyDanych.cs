/*
 * Defines the EF Core context that exposes one set per domain entity. Table and column mapping
 * comes from configuration classes that are found by scanning this assembly when the model is
 * built.
 */
using Microsoft.EntityFrameworkCore;
using OblaRo.Domain.Encje;

namespace OblaRo.Infrastructure.BazaDanych;

/// <summary>
/// Glowny kontekst EF Core bazy OblaRo. DbSet-e dla encji z <c>Domain/Encje/</c>; konfiguracje encji
/// ladowane z biezacego zestawu.
/// </summary>
public class KontekstBazyDanych : DbContext
{
    public KontekstBazyDanych(DbContextOptions<KontekstBazyDanych> opcje) : base(opcje) { }

    /// <summary>
    /// Each set property calls Set&lt;T&gt;() on every access instead of keeping a field, so the
    /// property never holds a stale or null reference.
    /// </summary>
    public DbSet<Uzytkownik> Uzytkownicy => Set<Uzytkownik>();

    public DbSet<Wydarzenie> Wydarzenia => Set<Wydarzenie>();

    public DbSet<SesjaWydarzenia> SesjeWydarzen => Set<SesjaWydarzenia>();

    public DbSet<UczestnikOczekujacy> UczestnicyOczekujacy => Set<UczestnikOczekujacy>();

    public DbSet<SlotSceny> SlotySceny => Set<SlotSceny>();

    public DbSet<Utwor> Utwory => Set<Utwor>();

    public DbSet<PozycjaPlaylisty> PozycjePlaylisty => Set<PozycjaPlaylisty>();

    public DbSet<HistoriaMikrofonu> HistoriaMikrofonu => Set<HistoriaMikrofonu>();

    public DbSet<UczestnikCzatu> UczestnicyCzatu => Set<UczestnikCzatu>();

    public DbSet<WiadomoscCzatu> WiadomosciCzatu => Set<WiadomoscCzatu>();

    protected override void OnModelCreating(ModelBuilder builder)
    {
        base.OnModelCreating(builder);
        // Picks up every IEntityTypeConfiguration implementation in this assembly, so a new entity
        // configuration takes effect without touching this class. It runs after the base call so
        // that those configurations are applied on top of EF Core's defaults.
        builder.ApplyConfigurationsFromAssembly(typeof(KontekstBazyDanych).Assembly);
    }
}
