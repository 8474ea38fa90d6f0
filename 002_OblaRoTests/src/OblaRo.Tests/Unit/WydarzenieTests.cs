/*
 * Unit tests for the stage layout of Wydarzenie: a new event starts with Grid4, and ZmienUklad
 * replaces it. Each test creates its own entity, so nothing carries over between cases.
 */
using OblaRo.Domain.Encje;
using OblaRo.Domain.Enumy;
using Xunit;

namespace OblaRo.Tests.Unit
{
    public class WydarzenieTests
    {
        [Fact]
        public void Utworz_MaDomyslnyUkladGrid4()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            Assert.Equal(UkladSceny.Grid4, wydarzenie.UkladSceny);
        }

        [Fact]
        public void ZmienUklad_ZmieniaUklad()
        {
            var wydarzenie = Wydarzenie.Utworz("Test");

            wydarzenie.ZmienUklad(UkladSceny.SlowResponse);

            Assert.Equal(UkladSceny.SlowResponse, wydarzenie.UkladSceny);
        }
    }
}
