/*
 * xUnit tests that drive the award exchange screen against the in-process server and check what
 * the user sees. The constructor runs anew for each test: it registers a fresh GameServer with one
 * account holding 100000, four awards and two rooms whose password is k, then signs that account
 * in. Helpers open the screen, click a button or send an invitation, then run one Frame before the
 * test reads panels, dialog texts, Application.loadedLevelName or static state. ApplicationModel
 * and PlayerPrefs are static and keep what earlier tests left in them.
 */
using Scripts.Model;
using Scripts.Network;
using Stubs;
using Syrevia.Game;
using Syrevia.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests
{
    /// <summary>
    /// Field initializers run before the constructor body, so this server replaces any earlier one
    /// at the default address before SignIn connects.
    /// </summary>
    GameServer server = Scene.Serve();
    King7DoiThuongController screen;
    ModalPanel dialog;
    GameObject waiting;

    public ScreenTests()
    {
        server.Zones = ["TienLen", "Phom"];
        server.Accounts = [new Account("lan", "pw", "tk", "7", "lan@mail.vn", "0912", 100000)];
        // Award X points at a picture that does not exist; the item-tab test expects only LOA in
        // the OTHER list.
        server.Awards = [new Award("PPC", "VT50", 50000, Scene.Picture), new Award("PPC", "VT100", 100000, Scene.Picture), new Award("OTHER", "X", 1, "file:///x"), new Award("OTHER", "LOA", 300000, Scene.Picture)];
        server.Rooms = [new TableRoom("TienLen", 3, "k"), new TableRoom("Phom", 5, "k")];
        Scene.SignIn(server.Accounts[0]);
    }

    void Open()
    {
        screen = Scene.Open();
        dialog = ModalPanel.Instance();
        // Waiting is created inactive and is found here only because the stub's search includes
        // inactive objects.
        waiting = UnityEngine.Object.FindObjectOfType<Waiting>().gameObject;
        Scene.Frame(screen);
    }

    void Click(Button button)
    {
        button.onClick.Invoke();
        Scene.Frame(screen);
    }

    void Invite(string zone, int room, string password)
    {
        server.Invite("lan", "Hà mời bạn", zone, "Bài", room, password);
        Scene.Frame(screen);
    }

    [Fact]
    public void OpeningListsTheCardsAndTheUserInfo()
    {
        Open();
        // The price is grouped by thousands (50000 becomes 50,000), and 64x48 is the sprite rect
        // that the icon gets from award.png.
        Assert.Equal(["VT50 50,000 64x48", "VT100 100,000 64x48"], Scene.Entries(screen.panelTheCaoContent).Select(e => $"{e.commodityCode} {e.txtPrice.text} {e.icon.sprite.rect.width}x{e.icon.sprite.rect.height}"));
        Assert.Equal(("lan@mail.vn", "0912", true), (screen.userEmail, screen.userMobile, screen.isLoadedTheCao));
        Assert.False(waiting.activeSelf);
    }

    [Fact]
    public void WithoutConnectionTheLoginSceneLoads()
    {
        // With no connection published, opening the screen is expected to switch to the Login
        // scene.
        ConnectionManager.Connection = null;
        Scene.Open();
        Assert.Equal("Login", Application.loadedLevelName);
    }

    [Fact]
    public void APendingBonusIsShownAndReset()
    {
        // The bonus is set before Open, so the screen finds it when it starts and is expected to
        // clear both fields.
        ApplicationModel.bonusCoin = 5000;
        ApplicationModel.messageBonusCoin = "Thưởng 5000";
        Open();
        Assert.Equal(("Thưởng 5000", 0, ""), (dialog.message.text, ApplicationModel.bonusCoin, ApplicationModel.messageBonusCoin));
    }

    [Fact]
    public void TabTwoListsTheItemsAndALoadedTabIsNotRequestedAgain()
    {
        Open();
        screen.ChangeTab_Click(2);
        Scene.Frame(screen);
        Assert.Equal("LOA", Assert.Single(Scene.Entries(screen.panelVatPhamContent)).commodityCode);
        Assert.Equal((false, true), (screen.panelTabTheCao.activeSelf, screen.panelTabVatPham.activeSelf));
        // The active tab's button and the inactive one are expected to show different sprites.
        Assert.Equal(("Sprites/Alert/cg_alertbox_btnxanh", "Sprites/Alert/cg_alertbox_btn1"), (screen.btnTheCao.image.sprite.name, screen.btnVatPham.image.sprite.name));
        screen.ChangeTab_Click(1);
        // Going back to the already loaded card tab must not show the Waiting indicator, because
        // no new request is expected.
        Assert.Equal((true, false), (screen.panelTabTheCao.activeSelf, waiting.activeSelf));
    }

    [Fact]
    public void RedeemingACardSendsTheContactsAndShowsTheAnswer()
    {
        Open();
        Click(Scene.Entries(screen.panelTheCaoContent)[0].button);
        Assert.Equal(("Đổi Thưởng", "Bạn có chắc chắn muốn đổi thưởng thẻ cào này không?"), (dialog.title.text, dialog.message.text));
        Click(dialog.okButton);
        // The server deducts VT50's price from the 100000 balance, leaving 50000. The email and
        // mobile in the message are the ones that GET_USER_INFO returned for the token.
        Assert.Equal("Đã đổi VT50 cho lan@mail.vn / 0912, số dư 50000", dialog.message.text);
    }

    [Fact]
    public void CancelSendsNothingAndRefusedRedeemsShowTheServersReason()
    {
        Open();
        screen.ChangeTab_Click(2);
        Scene.Frame(screen);
        var item = Scene.Entries(screen.panelVatPhamContent)[0].button;
        Click(item);
        Assert.Equal("Bạn có chắc chắn muốn đổi thưởng vật phẩm này không?", dialog.message.text);
        Click(dialog.cancelButton);
        Assert.False(dialog.gameObject.activeSelf);
        Click(item);
        Click(dialog.okButton);
        // LOA costs 300000, more than the 100000 balance, so the server refuses and its reason
        // replaces the dialog text.
        Assert.Equal("Không đủ tiền", dialog.message.text);
        // With no awards left, the server's lookup finds nothing and gives its other refusal.
        server.Awards.Clear();
        Click(item);
        Click(dialog.okButton);
        Assert.Equal("Phần thưởng không tồn tại", dialog.message.text);
    }

    [Fact]
    public void AChangeOfCashIsShown()
    {
        Open();
        server.ChangeCash("lan", 20000);
        Scene.Frame(screen);
        // 100000 plus 20000 gives the reported balance of 120000.
        Assert.Equal("Tiền thay đổi 20000, số dư 120000", dialog.message.text);
    }

    [Fact]
    public void TheMenuOpens()
    {
        Open();
        screen.btnMenu_Click();
        Assert.True(MenuDialog.Instance().gameObject.activeSelf);
    }

    [Fact]
    public void BackLoadsTheGamesSceneAndStopsListening()
    {
        Open();
        screen.btnBack_Click();
        // This change of cash comes after leaving the screen, and the dialog is expected to stay
        // hidden.
        server.ChangeCash("lan", 20000);
        Scene.Frame(screen);
        Assert.Equal(("Syrevia Games", false), (Application.loadedLevelName, dialog.gameObject.activeSelf));
    }

    [Fact]
    public void ALostConnectionLoadsLogin()
    {
        Open();
        // Drop disconnects the client and dispatches CONNECTION_LOST, which is expected to lead to
        // the Login scene.
        server.Drop("lan");
        Scene.Frame(screen);
        Assert.Equal("Login", Application.loadedLevelName);
    }

    [Fact]
    public void AnInvitationInTheZoneJoinsTheRoomAndLoadsItsTable()
    {
        Open();
        // Room 3 of TienLen has password k, so joining is expected to succeed and load the TienLen
        // scene.
        Invite("TienLen", 3, "k");
        Assert.Equal("Hà mời bạn", dialog.message.text);
        Click(dialog.okButton);
        Assert.Equal("TienLen", Application.loadedLevelName);
    }

    [Fact]
    public void AWrongRoomPasswordIsRefusedAndADeclinedInvitationCloses()
    {
        Open();
        // A wrong password makes the server refuse the join, so the scene stays DoiThuong.
        Invite("TienLen", 3, "x");
        Click(dialog.okButton);
        Assert.Equal(("Sai mật khẩu phòng", "DoiThuong"), (dialog.message.text, Application.loadedLevelName));
        Invite("TienLen", 3, "k");
        Click(dialog.cancelButton);
        Assert.Equal(("DoiThuong", false), (Application.loadedLevelName, dialog.gameObject.activeSelf));
    }

    [Fact]
    public void AnInvitationToAnotherZoneLogsInThereAndLoadsItsTable()
    {
        Open();
        // Phom is not the zone the client logged into, so accepting is expected to log in again
        // there and store the game name as "enterGame".
        Invite("Phom", 5, "k");
        Click(dialog.okButton);
        Assert.Equal(("Phom", "Phom", "Bài"), (Application.loadedLevelName, ConnectionManager.Connection.CurrentZone, PlayerPrefs.GetString("enterGame")));
    }

    [Fact]
    public void AZoneTheServerRefusesShowsTheLoginErrorAndItsButtonLoadsLogin()
    {
        Open();
        // Xam is not among the server's zones, so the new login gets LOGIN_ERROR.
        Invite("Xam", 1, "");
        Click(dialog.okButton);
        Assert.Equal(("Lỗi đăng nhập", "Đăng nhập thất bại"), (dialog.title.text, dialog.message.text));
        Click(dialog.okButton);
        Assert.Equal("Login", Application.loadedLevelName);
    }

    [Fact]
    public void NoServerForTheOtherZoneShowsTheOverloadMessage()
    {
        Open();
        Invite("Phom", 5, "k");
        // Once the server stops listening, the connection that accepting opens finds no server and
        // reports failure.
        server.Stop();
        Click(dialog.okButton);
        Assert.Equal("Server đang quá tải vui lòng chờ một chút", dialog.message.text);
    }
}
