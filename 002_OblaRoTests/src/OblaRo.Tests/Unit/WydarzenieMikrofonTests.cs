/*
 * Unit tests for the microphone rules on Wydarzenie. A new event has no holder and no end time.
 * PrzyznajMikrofon sets both, and OdbierzMikrofon clears both. Each test builds its own entity
 * through Wydarzenie.Utworz, so no state carries over between tests. Bad requests must throw
 * NieprawidlowyStanEncjiWyjatek: an empty participant id, a duration that is not positive, or a
 * grant while someone already holds the microphone. Releasing the microphone is what allows the
 * next grant.
 */
using OblaRo.Domain.Encje;
using OblaRo.Domain.Wyjatki;
using Xunit;

namespace OblaRo.Tests.Unit
{
    public class WydarzenieMikrofonTests
    {
        [Fact]
        public void Utworz_MaDomyslnyBrakMikrofonu()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Null(wydarzenie.AktywnyMikrofonUczestnikId);
            Assert.Null(wydarzenie.AktywnyMikrofonKoniecUtc);
        }

        [Fact]
        public void PrzyznajMikrofon_UstawiaUczestnikaIKoniecZaCzasSekundy()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            var uczestnikId = Guid.NewGuid();
            // The real clock is used rather than a fake one, so the time is taken before the call
            // to give the expected end time a lower bound.
            var przed = DateTime.UtcNow;

            wydarzenie.PrzyznajMikrofon(uczestnikId, czasSekundy: 5);

            Assert.Equal(uczestnikId, wydarzenie.AktywnyMikrofonUczestnikId);
            Assert.NotNull(wydarzenie.AktywnyMikrofonKoniecUtc);
            // With czasSekundy 5 the end should be about przed + 5 s. The window from 4.5 s to 10
            // s allows for clock jitter and slow machines, so the test does not demand exact
            // equality.
            Assert.InRange(
                wydarzenie.AktywnyMikrofonKoniecUtc!.Value,
                przed.AddSeconds(4.5),
                przed.AddSeconds(10));
        }

        [Fact]
        public void PrzyznajMikrofon_PustyUczestnikId_Rzuca()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Throws<NieprawidlowyStanEncjiWyjatek>(() =>
                wydarzenie.PrzyznajMikrofon(Guid.Empty, czasSekundy: 5));
        }

        /// <summary>
        /// The values 0 and -1 cover the boundary and a negative number. Both must throw, so the
        /// duration has to be strictly positive.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(-1)]
        public void PrzyznajMikrofon_NiedodatniCzas_Rzuca(int czasSekundy)
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Throws<NieprawidlowyStanEncjiWyjatek>(() =>
                wydarzenie.PrzyznajMikrofon(Guid.NewGuid(), czasSekundy));
        }

        [Fact]
        public void PrzyznajMikrofon_GdyJuzKtosMa_Rzuca()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            // The first grant is still held when the second call comes, so a grant to a different
            // participant must be refused.
            wydarzenie.PrzyznajMikrofon(Guid.NewGuid(), czasSekundy: 5);

            Assert.Throws<NieprawidlowyStanEncjiWyjatek>(() =>
                wydarzenie.PrzyznajMikrofon(Guid.NewGuid(), czasSekundy: 5));
        }

        [Fact]
        public void OdbierzMikrofon_CzysciAktywnegoUczestnikaIKoniec()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            wydarzenie.PrzyznajMikrofon(Guid.NewGuid(), czasSekundy: 5);

            wydarzenie.OdbierzMikrofon();

            Assert.Null(wydarzenie.AktywnyMikrofonUczestnikId);
            Assert.Null(wydarzenie.AktywnyMikrofonKoniecUtc);
        }

        [Fact]
        public void OdbierzMikrofon_GdyNikogoNieMa_JestIdempotentne()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            wydarzenie.OdbierzMikrofon();

            // Releasing a microphone that nobody holds must not throw, and it must leave the
            // holder empty.
            Assert.Null(wydarzenie.AktywnyMikrofonUczestnikId);
        }

        [Fact]
        public void PrzyznajMikrofon_PoOdebraniu_MoznaPrzyznacZnowu()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");
            wydarzenie.PrzyznajMikrofon(Guid.NewGuid(), czasSekundy: 5);
            wydarzenie.OdbierzMikrofon();

            var drugiUczestnikId = Guid.NewGuid();
            // A different duration is used here to show that the earlier 5 s grant no longer
            // blocks anything once it has been released.
            wydarzenie.PrzyznajMikrofon(drugiUczestnikId, czasSekundy: 10);

            Assert.Equal(drugiUczestnikId, wydarzenie.AktywnyMikrofonUczestnikId);
        }
    }
}
