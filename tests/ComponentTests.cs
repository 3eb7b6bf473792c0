/*
 * Checks one UI component per test on the "components" view. Every test goes through Get, which
 * starts a fresh game, loads that view and picks the component by object name. The test then
 * advances time with TestGame.Run or a single 0.03 s EnginePlayer.Frame and asserts on what the
 * component shows. Because each test starts over, a test only has to put back state the start does
 * not reset, as the language test does.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary> The components that views may carry, on the test view, run by frames. </summary>
public class ComponentTests
{
    /// <summary>
    /// Holds the last loaded view; each Get call overwrites it.
    /// </summary>
    private static GameObject _view;

    /// <summary>
    /// Searches inactive children too, so a component on a hidden object is still found; First
    /// throws if no object has that name, which fails the test.
    /// </summary>
    private static T Get<T>(string name) where T : Component
    {
        TestGame.Start();
        _view = EnginePlayer.Load("components");
        return _view.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }

    [Fact]
    public void AutoHiderShowsOnActivateAndEachCallRestartsTheDelay()
    {
        var hider = Get<AutoHider>("hider");
        Assert.False(hider.Visible);
        hider.Activate();
        TestGame.Run(0.6f);
        // The second call comes 0.6 s after the first. 1.2 s after the first call the hider is
        // still visible, so that call restarted the delay. It is hidden 1.1 s after the second
        // call, so the delay lies between 0.6 and 1.1 s.
        hider.Activate();
        TestGame.Run(0.6f);
        Assert.True(hider.Visible);
        TestGame.Run(0.5f);
        Assert.False(hider.Visible);
    }

    [Fact]
    public void BkgResizerFollowsItsTextPlusMarginWithAMinimum()
    {
        var bkg = Get<BkgResizer>("bkg");
        var label = bkg.GetChild<RectTransform>("label");
        // These sizes fit a margin of 20 by 10 with a width of at least 150. For 100×30,
        // 100+20=120 is raised to 150 and 30+10=40. For 200×50, 220 and 60 need no minimum. One
        // frame is enough for the resize.
        label.sizeDelta = new Vector2(100, 30);
        EnginePlayer.Frame(0.03f);
        Assert.Equal(new Vector2(150, 40), ((RectTransform)bkg.transform).sizeDelta);
        label.sizeDelta = new Vector2(200, 50);
        EnginePlayer.Frame(0.03f);
        Assert.Equal(new Vector2(220, 60), ((RectTransform)bkg.transform).sizeDelta);
    }

    [Fact]
    public void ColorStorageSetsColorsByIndexWithTheFirstPastTheEnd()
    {
        var storage = Get<ColorStorage>("colored");
        var image = storage.GetComponent<Image>();
        // Before any call the color may be either of the first two stored colors, so the start
        // index is not pinned.
        Assert.Contains(image.color, new[] { storage.GetColor(0), storage.GetColor(1) });
        storage.SetColorForce(1);
        Assert.Equal(1f, image.color.g);
        // Index 7 lies past the stored colors and, per the test name, falls back to the first,
        // checked by full red.
        storage.SetColorForce(7);
        Assert.Equal(1f, image.color.r);
        // Half a second into the blend, green is strictly between 0.1 and 0.9; two seconds in it
        // is 1. So the blend takes longer than 0.5 s and no more than 2 s.
        storage.SetColorBlend(1);
        TestGame.Run(0.5f);
        Assert.InRange(image.color.g, 0.1f, 0.9f);
        TestGame.Run(1.5f);
        Assert.Equal(1f, image.color.g);
    }

    [Fact]
    public void FpsDataWritesTheFrameRateAboutOnceASecond()
    {
        var fps = Get<FpsData>("fps");
        // Just over a second is run so at least one once-a-second update has written the text.
        TestGame.Run(1.1f);
        Assert.Equal("fps:30", fps.Fps.text);
    }

    [Fact]
    public void LocalizedTextFollowsTheLanguage()
    {
        var text = Get<Text>("localized");
        Assert.Equal("Best score: {0}", text.text);
        utils.Lang.Instance.SetLang(SystemLanguage.Italian);
        EnginePlayer.Frame(0.03f);
        Assert.Equal("Record: {0}", text.text);
        // English is set back so later tests read English texts.
        utils.Lang.Instance.SetLang(SystemLanguage.English);
    }

    [Fact]
    public void NodeStorageHidesAllItsNodes()
    {
        var storage = Get<NodeStorage>("nodes");
        storage.HideAll();
        // Each node's own activeSelf is checked, so a node under a hidden parent still has to be
        // switched off itself.
        Assert.All(storage.Nodes, n => Assert.False(n.activeSelf));
    }

    [Fact]
    public void PagerShowsADotPerPageWithTheCurrentOneFull()
    {
        var pager = Get<Pager>("pager");
        // With three pages, position 0.5 is the middle page, index 1. Its dot is scaled 1 and the
        // other two 0.6.
        pager.Scroller.normalizedPosition = new Vector2(0.5f, 0);
        EnginePlayer.Frame(0.03f);
        var dots = pager.GetComponentsInChildren<Image>().Where(i => i.name == "spot(Clone)").ToArray();
        Assert.Equal(3, dots.Length);
        Assert.Equal(1, pager.Current);
        Assert.Equal(new[] { 0.6f, 1f, 0.6f }, dots.Select(d => d.transform.localScale.x));
    }

    [Fact]
    public void TouchCatcherIsDownWhilePressed()
    {
        var catcher = Get<TouchCatcher>("catcher");
        // No frame runs between press and check, so IsDown must follow the press at once.
        EnginePlayer.Press("catcher");
        Assert.True(catcher.IsDown());
        EnginePlayer.Release("catcher");
        Assert.False(catcher.IsDown());
    }
}
