/*
 * Builds, in process, what the award exchange screen expects from a running Unity scene and a
 * logged-in session. Serve registers a GameServer at the default address. SignIn stores the
 * account in PlayerPrefs, logs a SmartFox client in and publishes it through ConnectionManager.
 * Open creates the screen's objects and calls its Awake and Start, Frame runs one FixedUpdate, and
 * Entries reads the award rows under a content transform. SignIn must follow Serve, because
 * Connect only finds a server that is already listening at that host and port.
 */
using Scripts.Network;
using Sfs2X;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using Stubs;
using Syrevia.Game;
using Syrevia.Utility;
using UnityEngine;
using UnityEngine.UI;

public static class Scene
{
    /// <summary>
    /// A file URI to award.png beside the binaries, which the WWW stub reads straight from disk.
    /// </summary>
    public static string Picture = new Uri(Path.Combine(AppContext.BaseDirectory, "award.png")).AbsoluteUri;

    public static GameServer Serve() => new GameServer(Config.SFS_DEFAULT_HOST, Config.SFS_DEFAULT_TCP_PORT);

    public static void SignIn(Account account)
    {
        PlayerPrefs.SetString("userName", account.Name);
        PlayerPrefs.SetString("password", account.Password);
        PlayerPrefs.SetString("userToken", account.Token);
        PlayerPrefs.SetString("userID", account.Id);
        PlayerPrefs.SetString("loginType", "login");
        // With ThreadSafeMode on, events wait in a queue; no listener is registered yet, so
        // ProcessEvents below simply drops the CONNECTION and LOGIN events.
        var sfs = new SmartFox { ThreadSafeMode = true };
        sfs.Connect(new ConfigData { Host = Config.SFS_DEFAULT_HOST, Port = Config.SFS_DEFAULT_TCP_PORT });
        var pms = SFSObject.NewInstance();
        // The server compares "pass" with the MD5 hex of the stored password, so the login only
        // succeeds when this digest matches.
        pms.PutUtfString("pass", Util.CalculateMD5Hash(account.Password));
        sfs.Send(new LoginRequest(account.Name, account.Password, Config.SFS_DEFAULT_ZONE, pms));
        sfs.ProcessEvents();
        ConnectionManager.Connection = sfs;
    }

    public static King7DoiThuongController Open()
    {
        // This must come first: loading a level clears the scene list, so objects created before
        // it would no longer be found by FindObjectOfType.
        Application.LoadLevel("DoiThuong");
        var screen = Add<King7DoiThuongController>();
        // Each tab button shares its GameObject with an Image, so that Button.image has a sprite
        // holder to return.
        screen.btnTheCao = Add<Image>().gameObject.AddComponent<Button>();
        screen.btnVatPham = Add<Image>().gameObject.AddComponent<Button>();
        screen.panelTabTheCao = new GameObject();
        screen.panelTabVatPham = new GameObject();
        screen.panelTheCaoContent = Add<RectTransform>();
        screen.panelVatPhamContent = Add<RectTransform>();
        // The row template is a Button object that also carries AwardEntity, with its price Text
        // and icon Image as child objects.
        var entity = Add<Button>().gameObject.AddComponent<AwardEntity>();
        screen.awardEntity = entity.gameObject;
        entity.txtPrice = Add<Text>(entity.transform);
        entity.icon = Add<Image>(entity.transform);
        screen.lstCards = [];
        screen.lstItems = [];
        var panel = Add<ModalPanel>();
        panel.title = Add<Text>();
        panel.message = Add<Text>();
        // ModalPanel.SetButton reads the label from a Text on the button's own object, so each
        // button is added to an object that already has a Text.
        panel.okButton = Add<Text>().gameObject.AddComponent<Button>();
        panel.cancelButton = Add<Text>().gameObject.AddComponent<Button>();
        panel.closeButton = Add<Text>().gameObject.AddComponent<Button>();
        // The panel, menu and Waiting objects start inactive and are still found, because the
        // stub's search includes inactive objects.
        panel.gameObject.SetActive(false);
        Add<MenuDialog>().gameObject.SetActive(false);
        Add<Waiting>().gameObject.SetActive(false);
        // Awake runs before Start on every component of the screen's object, which matches Unity's
        // order.
        screen.gameObject.SendMessage("Awake");
        screen.gameObject.SendMessage("Start");
        return screen;
    }

    public static void Frame(King7DoiThuongController screen) => screen.gameObject.SendMessage("FixedUpdate");

    /// <summary>
    /// Gives one entry per direct child, in order; a child without an AwardEntity yields null.
    /// </summary>
    public static List<AwardEntity> Entries(Transform content) => content.Cast<Transform>().Select(t => t.GetComponent<AwardEntity>()).ToList();

    static T Add<T>(Transform parent = null) where T : Component, new()
    {
        var component = new GameObject().AddComponent<T>();
        component.transform.SetParent(parent);
        return component;
    }
}
