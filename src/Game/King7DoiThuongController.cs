/*
 * Drives a reward-exchange screen over the shared SmartFox connection, with two tabs: scratch
 * cards (awardType "PPC") and other items ("OTHER"). Awake hooks server events, opens tab 1 and
 * requests the user's info. Every extension reply then goes through OnResponse, which either shows
 * the error or routes by command name to the binding, purchase and join handlers. Award lists are
 * fetched once per tab and kept in lstCards or lstItems. A coroutine then turns them into
 * on-screen entries, downloading one picture at a time. A room invitation may reconnect to another
 * zone, log in again and join a room before the zone's table game is loaded.
 */
using Syrevia.Utility;
using Scripts.Model;
using Scripts.Network;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests;
using Sfs2X.Util;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Syrevia.Game
{
    /// <summary>
    /// The handlers below share the fields that follow, so the invitation fields carry state across
    /// the reconnect, login, user-info and join callbacks.
    /// </summary>
    public class King7DoiThuongController : MonoBehaviour
    {
        //Variables Declaration
        private SmartFox sfs;
        private MenuDialog menuDialog;

        /// <summary>
        /// Set only after LoadAwardItem has processed the last entry of that tab's list; while
        /// false, each visit to the tab sends another GET_AWARD_ITEMS request.
        /// </summary>
        public bool isLoadedTheCao;
        public bool isLoadedVatPham;

        public Button btnTheCao;
        public Button btnVatPham;
        /// <summary>
        /// 1 means the card tab and 2 the item tab; BuyItem reads it to pick the confirmation
        /// wording, and btnOK_Click reads it to pick the awardType it sends.
        /// </summary>
        public int selectedTab = 1;
        public List<AwardItem> lstCards;
        public List<AwardItem> lstItems;
        public GameObject panelTabTheCao;
        public GameObject panelTabVatPham;
        public RectTransform panelTheCaoContent;
        public RectTransform panelVatPhamContent;
        /// <summary>
        /// Prefab cloned once per award; LoadAwardItem reads both an AwardEntity and a Button
        /// component from each clone.
        /// </summary>
        public GameObject awardEntity;
        /// <summary>
        /// Written by BuyItem and sent by btnOK_Click, so the confirm dialog acts on the item
        /// clicked last.
        /// </summary>
        public string selectedCommodityCode = string.Empty;

        /// <summary>
        /// Filled from the GET_USER_INFO reply and sent with each AWARD_ITEMS request; they stay
        /// empty until that reply has been handled.
        /// </summary>
        public string userEmail = string.Empty;
        public string userMobile = string.Empty;
        private ModalPanel modalPanel;
        private DisplayManager displayManager;

        private SettingDialog settingDialog;
        private GopYDialog gopYDialog;

        /// <summary>
        /// Set by OnInvitation and cleared by InvitationJoinRoom or InvitationCancel, with -1
        /// meaning no room; a non-empty invitationZone is what tells GetUserInfo, OnConnection,
        /// OnLogin and the failure path in OnResponse that an invitation is in progress.
        /// </summary>
        private string invitationGameName = string.Empty;
        private string invitationZone = string.Empty;
        private int invitationRoomID = -1;
        private string invitationRoomPassword = string.Empty;

        private void Awake()
        {
            // Without an initialized connection, the scene goes back to login and the rest of
            // setup is skipped, which leaves sfs null.
            if (ConnectionManager.IsInitialized)
            {
                sfs = ConnectionManager.Connection;
                sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
                sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
                sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);
            }
            else
            {
                AutoFade.LoadLevel("Login");
                return;
            }
            modalPanel = ModalPanel.Instance();
            modalPanel.Style = ModelStyle.DEFAULT;
            modalPanel.Opacity = 0.9f;
			menuDialog = MenuDialog.Instance ();
            settingDialog = SettingDialog.Instance();
            gopYDialog = GopYDialog.Instance();

            // Opening tab 1 requests the card list; LoadUserInfo sends through sfs directly, so it
            // depends on the connection assigned above.
            ChangeTab_Click(1);
            LoadUserInfo();
        }

        void Start()
        {
            // A pending bonus message is shown once and then cleared, so it does not appear again
            // on a later visit.
            if (ApplicationModel.bonusCoin > 0)
            {
                modalPanel.Show(ApplicationModel.messageBonusCoin);
                ApplicationModel.bonusCoin = 0;
                ApplicationModel.messageBonusCoin = string.Empty;
            }
        }

        private void FixedUpdate()
        {
            // sfs is null when Awake sent the user back to login; otherwise the events queued by
            // the connection are dispatched here, so every handler runs on Unity's main thread.
            if (sfs != null)
            {
                sfs.ProcessEvents();
            }
        }

        private void OnResponse(BaseEvent evt)
        {
            string cmd = (string)evt.Params["cmd"];
            SFSObject pms = (SFSObject)evt.Params["params"];
            // A failed reply only shows its message, unless it answers GET_USER_INFO or
            // USER_JOIN_ROOM, which get their own failure handling below; for example, a failed
            // AWARD_ITEMS just shows the server's text.
            if (!pms.GetBool("status") && cmd != "GET_USER_INFO" && cmd != "USER_JOIN_ROOM")
            {
                string msg = pms.GetUtfString("message");
                modalPanel.Show(msg);
            }
            else
            {
                if (!pms.GetBool("status"))
                {
                    // A failure on either command also abandons any invitation in progress.
                    // invitationZone is cleared before reconnecting, so that OnConnection logs in
                    // to the default zone rather than the invited one.
                    if (cmd == "GET_USER_INFO" || cmd == "USER_JOIN_ROOM")
                    {
                        string msg = pms.GetUtfString("message");
                        modalPanel.Show(msg);
                        if (invitationZone != string.Empty)
                        {
                            invitationZone = string.Empty;
                            JoinOtherZone(Config.SFS_DEFAULT_ZONE);
                        }
                        return;
                    }
                }

                switch (cmd)
                {
                    case "GET_USER_INFO":
                        GetUserInfo(pms);
                        break;
                    case "GET_AWARD_ITEMS":
                        BindAwards(pms);
                        break;
                    case "AWARD_ITEMS":
                        BindAwardItems(pms);
                        break;
                    case "USER_JOIN_ROOM":
                        JoinRoomSuccess(pms);
                        break;
                    case "PLAYER_CHANGE_CASH":
                        // Cash-change notices are shown only while a user is logged in on this
                        // connection.
                        if (sfs.MySelf != null)
                        {
                            string msg = pms.GetUtfString("userMessageAffect");
                            modalPanel.Show(msg);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The AWARD_ITEMS reply only carries a message for the user; the award lists are not
        /// refreshed here.
        /// </summary>
        private void BindAwardItems(SFSObject pars)
        {
            string msg = pars.GetUtfString("message");
            modalPanel.Show(msg);
        }
        private void LoadUserInfo()
        {
            Waiting.Start();
            // The token identifies the user, and the request targets the last joined room; its
            // reply comes back through OnResponse as GET_USER_INFO.
            ISFSObject pms = SFSObject.NewInstance();
            pms.PutUtfString("token", GameUserData.getUserToken());
			sfs.Send( new ExtensionRequest( "GET_USER_INFO" , pms, sfs.LastJoinedRoom));
        }
        private void GetUserInfo(SFSObject pars)
        {
            // After an invitation reconnect, OnLogin calls LoadUserInfo, and this reply becomes
            // the cue to join the invited room; in that case Mobile and Email are not read.
            if (invitationZone != string.Empty)
                InvitationJoinRoom();
            else
            {
                userMobile = pars.GetUtfString("Mobile");
                userEmail = pars.GetUtfString("Email");
            }
        }
        public void ChangeTab_Click(int index)
        {
            // The pressed tab gets the btn1 sprite and the other tab gets btnxanh. For example,
            // index 2 gives btnTheCao btnxanh and btnVatPham btn1.
            btnTheCao.image.sprite =
                index != 1 ? Resources.Load<Sprite>("Sprites/Alert/cg_alertbox_btnxanh") : Resources.Load<Sprite>("Sprites/Alert/cg_alertbox_btn1");
            btnVatPham.image.sprite =
                index != 2 ? Resources.Load<Sprite>("Sprites/Alert/cg_alertbox_btnxanh") : Resources.Load<Sprite>("Sprites/Alert/cg_alertbox_btn1");
            // Any index other than 1 opens the item tab. The panels switch immediately, before the
            // list reply arrives.
            if (index == 1)
            {
                if (!isLoadedTheCao)
                {
                    ISFSObject pms = SFSObject.NewInstance();
                    pms.PutUtfString("awardType", "PPC");
                    ConnectionManager.SendRequest("GET_AWARD_ITEMS", pms);
                    Waiting.Start();
                }
                panelTabTheCao.SetActive(true);
                panelTabVatPham.SetActive(false);
                selectedTab = 1;
            }
            else
            {
                if (!isLoadedVatPham)
                {
                    ISFSObject pms = SFSObject.NewInstance();
                    pms.PutUtfString("awardType", "OTHER");
                    ConnectionManager.SendRequest("GET_AWARD_ITEMS", pms);
                    Waiting.Start();
                }
                panelTabTheCao.SetActive(false);
                panelTabVatPham.SetActive(true);
                selectedTab = 2;
            }
        }
        public void btnMenu_Click()
        {
			menuDialog.Show();
        }

        public void btnBack_Click()
        {
            // Listeners on the shared connection are removed before leaving, so this controller's
            // handlers stop receiving events once its scene is gone.
            sfs.RemoveAllEventListeners();
            AutoFade.LoadLevel("Syrevia Games");
        }

        public void BindAwards(ISFSObject pms)
        {
            // The reply's awardType picks the target: "PPC" gives type 1 (cards), and any other
            // value gives type 2 (items). The old list and that panel's children are cleared
            // before rebuilding, so a repeated reply replaces entries instead of adding to them.
            int type = pms.GetUtfString("awardType") == "PPC" ? 1 : 2;
            if (type == 1)
            {
                lstCards.Clear();
                foreach (Transform t in panelTheCaoContent.transform)
                {
                    Destroy(t.gameObject);
                }
            }
            else
            {
                lstItems.Clear();
                foreach (Transform t in panelVatPhamContent.transform)
                {
                    Destroy(t.gameObject);
                }
            }
            // The three arrays are read in parallel by the same index, with the price array
            // setting the count.
            double[] awardPrice = pms.GetDoubleArray("awardPrice");
            string[] awardPicture =pms.GetUtfStringArray("awardPicture");
            string[] awardCode =pms.GetUtfStringArray("awardCommodityCode");
            
            for (int i = 0; i < awardPrice.Length; i++)
            {
                AwardItem gItem = new AwardItem();
                gItem.price = awardPrice[i];
                gItem.picture = awardPicture[i];
                gItem.code = awardCode[i];
                gItem.buy = new Button.ButtonClickedEvent();
                // gItem is declared inside the loop, so each listener captures its own item and
                // buys that item's code.
                gItem.buy.AddListener(() => BuyItem(gItem.code));

                if (type == 1)
                    lstCards.Add(gItem);
                else
                    lstItems.Add(gItem);
            }
            // Entries are built one at a time from index 0, because the coroutine chains itself
            // through the list.
            if (awardPrice.Length > 0)
                StartCoroutine(LoadAwardItem(0, type));
        }

        public void BuyItem(string code)
        {
            // Only records the code and asks for confirmation; the request itself is sent by
            // btnOK_Click if the user agrees.
            selectedCommodityCode = code;
            string title = selectedTab == 1 ? "Bạn có chắc chắn muốn đổi thưởng thẻ cào này không?" : "Bạn có chắc chắn muốn đổi thưởng vật phẩm này không?";
            modalPanel.Show(title, "Đổi Thưởng", true, "Đồng ý", "Hủy", btnOK_Click, btnCancel_Click);
        }

        public void btnOK_Click()
        {
            ISFSObject pms = SFSObject.NewInstance();
            // The type follows the open tab and uses the same PPC/OTHER values as the list
            // requests; the reply returns as AWARD_ITEMS and is shown by BindAwardItems.
            pms.PutUtfString("awardType", selectedTab == 1 ? "PPC" : "OTHER");
            pms.PutUtfString("awardEmail", userEmail);
            pms.PutUtfString("awardMobile",userMobile);
            pms.PutUtfString("awardCommodityCode", selectedCommodityCode);
			ConnectionManager.SendRequest("AWARD_ITEMS", pms);
        }

        public void btnCancel_Click()
        {
            modalPanel.ClosePanel();
        }

        /// <summary>
        /// Downloads the picture for entry index, builds its on-screen entry, then starts itself
        /// for index + 1. For a list of 3 it runs for 0, 1 and 2; at index 2 the test 2 &lt; 2
        /// fails, so the tab is marked loaded and the waiting indicator stops.
        /// </summary>
        private IEnumerator LoadAwardItem(int index, int type)
        {
            WWW imageURLWWW = type == 1 ? new WWW(lstCards[index].picture) : new WWW(lstItems[index].picture);
            AwardItem item = type == 1 ? lstCards[index] : lstItems[index];
            int countItem = type == 1 ? lstCards.Count : lstItems.Count;
            yield return imageURLWWW;
            // An entry whose download yields no texture gets no on-screen object, but the chain
            // still moves on to the next index.
            if (imageURLWWW.texture != null)
            {
                Sprite tempImg = Sprite.Create(imageURLWWW.texture, new Rect(0, 0, imageURLWWW.texture.width, imageURLWWW.texture.height), new Vector2(0, 0));
                GameObject gameObject = Instantiate(awardEntity) as GameObject;
                AwardEntity entity = gameObject.GetComponent<AwardEntity>();
                entity.txtPrice.text = Commons.GetFriendlyNumber(item.price);
                entity.commodityCode = item.code;
                entity.description = item.des;
                entity.icon.sprite = tempImg;
                entity.button = gameObject.GetComponent<Button>();
                // The button reuses the click event built in BindAwards, so a click calls BuyItem
                // with this item's code.
                entity.button.onClick = item.buy;
                if (type == 1)
                    gameObject.transform.SetParent(panelTheCaoContent);
                else
                    gameObject.transform.SetParent(panelVatPhamContent);
                // SetParent keeps the world transform by default, so the local scale is set again
                // after reparenting.
                gameObject.transform.localScale  = new Vector3(1, 1, 0);
            }

            if (index < countItem - 1)
                StartCoroutine(LoadAwardItem(index + 1, type));
            else
            {
                if (type == 1)
                    isLoadedTheCao = true;
                if(type == 2)
                    isLoadedVatPham = true;
                Waiting.Stop();
            }
            yield return null;
        }

        private void OnConnectionLost(BaseEvent evt)
        {
            AutoFade.LoadLevel("Login");
        }

        private void OnInvitation(BaseEvent evt)
        {
            // The invitation names the zone, game, room and optional password; they are kept until
            // the user answers the dialog.
            Invitation invitation = evt.Params["invitation"] as Invitation;
            string msg = invitation.Params.GetUtfString("msg");
            invitationZone = invitation.Params.GetUtfString("zone_name");
            invitationGameName = invitation.Params.GetUtfString("gameName");
            invitationRoomID = invitation.Params.GetInt("roomID");
            invitationRoomPassword = invitation.Params.GetUtfString("password");
            modalPanel.Show(msg, string.Empty, false, "Ừ thì vào", "Cứ từ từ", InvitationOK, InvitationCancel);
        }
        private void InvitationOK()
        {
            Waiting.Start();
            // A non-empty zone that differs from the current one needs a full reconnect; otherwise
            // the room is joined on the existing connection.
            if (invitationZone != string.Empty && invitationZone != sfs.CurrentZone)
            {
                JoinOtherZone(invitationZone);
            }
            else
            {
                InvitationJoinRoom();
            }
        }
        private void InvitationJoinRoom()
        {
            ISFSObject pms = SFSObject.NewInstance();
            // After a reconnect, CurrentZone is the invited zone, because OnConnection logged in
            // there.
            pms.PutUtfString("zonename", sfs.CurrentZone);
            pms.PutInt("roomid", invitationRoomID);
            pms.PutUtfString("userID", GameUserData.getUserID());
            if (!string.IsNullOrEmpty(invitationRoomPassword))
            {
                pms.PutUtfString("password", invitationRoomPassword);
            }
            ConnectionManager.SendRequest("USER_JOIN_ROOM", pms);
            modalPanel.ClosePanel();
            // State is cleared right after sending, so the USER_JOIN_ROOM reply is handled with no
            // invitation in progress.
            invitationRoomPassword = string.Empty;
            invitationRoomID = -1;
            invitationZone = string.Empty;
            invitationGameName = string.Empty;
        }
        private void InvitationCancel()
        {
            modalPanel.ClosePanel();
            invitationRoomPassword = string.Empty;
            invitationRoomID = -1;
            invitationZone = string.Empty;
            invitationGameName = string.Empty;
        }
        /// <summary>
        /// The old connection loses its listeners and is disconnected, and a new one is built for
        /// otherZone with the default host and TCP port. ThreadSafeMode keeps its events queued for
        /// FixedUpdate. ConnectionManager receives the new connection only once OnConnection
        /// reports success.
        /// </summary>
        public void JoinOtherZone(string otherZone)
        {
            sfs.RemoveAllEventListeners();
            sfs.Disconnect();

            sfs = new SmartFox();
            sfs.ThreadSafeMode = true;
            sfs.AddEventListener(SFSEvent.CONNECTION, OnConnection);
            sfs.AddEventListener(SFSEvent.CONNECTION_LOST, OnConnectionLost);
            sfs.AddEventListener(SFSEvent.LOGIN, OnLogin);
            sfs.AddEventListener(SFSEvent.LOGIN_ERROR, OnLoginError);
            sfs.AddEventListener(SFSEvent.EXTENSION_RESPONSE, OnResponse);
            sfs.AddEventListener(SFSEvent.INVITATION, OnInvitation);

            ConfigData cfg = new ConfigData();
            cfg.Host = Config.SFS_DEFAULT_HOST;
            cfg.Port = Config.SFS_DEFAULT_TCP_PORT;
            cfg.Zone = otherZone;
            sfs.Connect(cfg);
        }
        private void OnConnection(BaseEvent evt)
        {
            if ((bool)evt.Params["success"])
            {
                ConnectionManager.Connection = sfs;
                // The extension parameters carry an MD5 hash of the stored password, while
                // LoginRequest itself receives the stored password as is.
                string password = Util.CalculateMD5Hash(GameUserData.getPassword());
                ISFSObject obj = SFSObject.NewInstance();
                obj.PutUtfString("type", GameUserData.getLoginType());
                if (GameUserData.getLoginType() != "login")
                {
                    //Login with socialID, logintype is socialType
                    obj.PutUtfString("socialID", GameUserData.getSocialID());
                    obj.PutUtfString("displayName", GameUserData.getSocialName());
                }

                obj.PutUtfString("pass", password);

                //Check user is playing invitation or not
                string zone = invitationZone == string.Empty ? Config.SFS_DEFAULT_ZONE : invitationZone;
                // The login zone is the invited zone while an invitation is pending, otherwise the
                // default zone; in both places that call JoinOtherZone, this matches the zone the
                // connection was configured for.
                sfs.Send(new LoginRequest(GameUserData.getUserName(), GameUserData.getPassword(), zone, obj));
            }
            else
            {
                modalPanel.Show("Server đang quá tải vui lòng chờ một chút");
            }
        }

        private void OnLogin(BaseEvent evt)
        {
            // Records which game the invitation was for, then reloads user info; the reply to that
            // request is what triggers the room join.
            if (invitationZone != string.Empty)
            {
                GameUserData.setEnterGame(invitationGameName);
            }
            LoadUserInfo();
        }

        private void OnLoginError(BaseEvent evt)
        {
            // The new connection is dropped, and the dialog's only button returns to the login
            // scene.
            sfs.Disconnect();
            modalPanel.Show((string)evt.Params["errorMessage"], "Lỗi đăng nhập", false, "Đóng", BackLoginScreen);
        }

        private void BackLoginScreen()
        {
            AutoFade.LoadLevel("Login");
        }
        public void JoinRoomSuccess(SFSObject pars)
        {
            bool status = pars.GetBool("status");
            if (status)
            {
                // On success, this controller's listeners are removed and the connection is
                // republished before the zone's table game is loaded, so the next scene takes over
                // the connection.
                sfs.RemoveAllEventListeners();
                ConnectionManager.Connection = sfs;
                Util.LoadTableGame(sfs.CurrentZone);
            }
        }
    }
}
