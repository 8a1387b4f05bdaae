using NorvaDex;
using UnityEngine;
using Xunit;

public class ScreenManagerTests
{
    [Fact]
    public void PushesAScreenAndAPopupThatReportsItsCloseAndGoesBack()
    {
        GameFixture.Boot();
        ScreenManager manager = ScreenManager.Instance;
        Assert.True(GameFixture.RunUntil(() => manager.PeekScene()?.GetComponent<MainMenuScene>()?.active == true), GameFixture.Log.ToString());
        GameObject menu = manager.PeekScene();

        manager.PushScene("Tournaments");
        Assert.True(GameFixture.RunUntil(() => manager.PeekScene()?.GetComponent<TournamentsScene>()?.active == true, 20), GameFixture.Log.ToString());
        GameObject tournaments = manager.PeekScene();
        Assert.False(menu.activeSelf);

        PopupScreen popup = manager.PushPopup("PopupOkCancel", "#POPUP_TITLE_QUIT_GAME", "#POPUP_QUIT_GAME");
        bool? closedWith = null;
        popup.OnClose += ok => closedWith = ok;
        GameFixture.Frames(1);
        Assert.Same(popup.gameObject, manager.PeekScene());
        Assert.True(popup.active);
        Assert.Equal("#POPUP_QUIT_GAME".String(), popup.content.text);
        Assert.False(tournaments.GetComponent<TournamentsScene>().active);
        popup.ClosePopup(true);
        GameFixture.Frames(1);
        Assert.Equal(true, closedWith);
        Assert.Same(tournaments, manager.PeekScene());
        Assert.True(tournaments.GetComponent<TournamentsScene>().active);

        manager.Back();
        Assert.True(GameFixture.RunUntil(() => manager.PeekScene() == menu && menu.GetComponent<MainMenuScene>().active, 20), GameFixture.Log.ToString());
        GameFixture.Frames(1);
        Assert.True(menu.activeSelf);
        Assert.True(tournaments == null);
    }
}
