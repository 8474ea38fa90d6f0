/*
 * Maps each stage layout to its slot count and checks that a slot number lies between 1 and that
 * count.
 */
namespace OblaRo.Domain.Enumy;

/// <summary>Liczba slotow sceny w kazdym ukladzie; sloty numerowane sa od 1.</summary>
public static class RejestrSlotowSceny
{
    public static int PobierzLiczbeSlotow(UkladSceny uklad) => uklad switch
    {
        UkladSceny.SceneHighDensity => 6,
        UkladSceny.ScenePanorama => 9,
        UkladSceny.SceneOrbit => 5,
        UkladSceny.RayfieldSpotlight => 1,
        UkladSceny.OsmWRzedzie => 8,
        UkladSceny.SescWLukUshape => 6,
        UkladSceny.Slot1 => 1,
        _ => 4
    };

    public static bool CzyNumerSlotuJestPoprawny(UkladSceny uklad, int numerSlotu)
        => numerSlotu >= 1 && numerSlotu <= PobierzLiczbeSlotow(uklad);
}
