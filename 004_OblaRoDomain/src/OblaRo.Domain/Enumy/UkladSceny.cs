/*
 * Stage layouts; RejestrSlotowSceny gives each its slot count, with four for unlisted ones.
 */
namespace OblaRo.Domain.Enumy;

public enum UkladSceny
{
    Grid4,
    SceneStandard,
    SceneHighDensity,
    ScenePanorama,
    SceneVersus,
    SceneOrbit,
    RayfieldSpotlight,
    CzteryWRzedzie,
    OsmWRzedzie,
    SescWLukUshape,
    Slot1,
    SlowResponse
}
