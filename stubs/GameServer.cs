// Stand-in for the game's SmartFoxServer 2X server: answers the client's requests from the data its starter hands it.
using System.Security.Cryptography;
using System.Text;
using Sfs2X;
using Sfs2X.Core;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Requests;

namespace Stubs
{
    public record Account(string Name, string Password, string Token, string Id, string Email, string Mobile, double Cash)
    {
        public double Cash { get; set; } = Cash;
    }

    public record Award(string Type, string Code, double Price, string Picture);

    public record TableRoom(string Zone, int Id, string Password);

    public class GameServer
    {
        internal static Dictionary<(string, int), GameServer> listening = new();
        internal Dictionary<SmartFox, Account> clients = new();
        (string, int) address;
        public string[] Zones;
        public List<Account> Accounts;
        public List<Award> Awards;
        public List<TableRoom> Rooms;

        public GameServer(string host, int port)
        {
            address = (host, port);
            listening[address] = this;
        }

        public void Stop() => listening.Remove(address);

        internal void Handle(SmartFox client, IRequest request)
        {
            if (request is LoginRequest login)
            {
                var account = Accounts.Find(a => a.Name == login.UserName && Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(a.Password))) == login.Params.GetUtfString("pass"));
                if (account == null || !Zones.Contains(login.ZoneName))
                {
                    client.Dispatch(SFSEvent.LOGIN_ERROR, new() { ["errorMessage"] = "Đăng nhập thất bại" });
                    return;
                }
                clients[client] = account;
                client.MySelf = new User();
                client.CurrentZone = login.ZoneName;
                client.Dispatch(SFSEvent.LOGIN, new());
                return;
            }
            var ext = (ExtensionRequest)request;
            var p = ext.Params;
            var me = clients[client];
            var answer = SFSObject.NewInstance();
            string refusal = null;
            switch (ext.Cmd)
            {
                case "GET_USER_INFO":
                    var user = Accounts.Find(a => a.Token == p.GetUtfString("token"));
                    answer.PutUtfString("Email", user.Email);
                    answer.PutUtfString("Mobile", user.Mobile);
                    break;
                case "GET_AWARD_ITEMS":
                    var awards = Awards.Where(w => w.Type == p.GetUtfString("awardType")).ToArray();
                    answer.PutUtfString("awardType", p.GetUtfString("awardType"));
                    answer.PutDoubleArray("awardPrice", awards.Select(w => w.Price).ToArray());
                    answer.PutUtfStringArray("awardPicture", awards.Select(w => w.Picture).ToArray());
                    answer.PutUtfStringArray("awardCommodityCode", awards.Select(w => w.Code).ToArray());
                    break;
                case "AWARD_ITEMS":
                    var award = Awards.Find(w => w.Type == p.GetUtfString("awardType") && w.Code == p.GetUtfString("awardCommodityCode"));
                    refusal = award == null ? "Phần thưởng không tồn tại" : me.Cash < award.Price ? "Không đủ tiền" : null;
                    if (refusal == null)
                    {
                        me.Cash -= award.Price;
                        answer.PutUtfString("message", $"Đã đổi {award.Code} cho {p.GetUtfString("awardEmail")} / {p.GetUtfString("awardMobile")}, số dư {me.Cash}");
                    }
                    break;
                case "USER_JOIN_ROOM":
                    var room = Rooms.Find(r => r.Zone == p.GetUtfString("zonename") && r.Id == p.GetInt("roomid"));
                    refusal = room?.Password == (p.GetUtfString("password") ?? "") ? null : "Sai mật khẩu phòng";
                    break;
            }
            Respond(client, ext.Cmd, answer, refusal);
        }

        void Respond(SmartFox client, string cmd, SFSObject answer, string refusal)
        {
            answer.PutBool("status", refusal == null);
            if (refusal != null)
                answer.PutUtfString("message", refusal);
            client.Dispatch(SFSEvent.EXTENSION_RESPONSE, new() { ["cmd"] = cmd, ["params"] = answer });
        }

        List<SmartFox> ClientsOf(string userName) => clients.Where(c => c.Value?.Name == userName).Select(c => c.Key).ToList();

        public void ChangeCash(string userName, double amount)
        {
            var account = Accounts.Find(a => a.Name == userName);
            account.Cash += amount;
            foreach (var client in ClientsOf(userName))
            {
                var answer = SFSObject.NewInstance();
                answer.PutUtfString("userMessageAffect", $"Tiền thay đổi {amount}, số dư {account.Cash}");
                Respond(client, "PLAYER_CHANGE_CASH", answer, null);
            }
        }

        public void Invite(string userName, string msg, string zone, string gameName, int roomID, string password)
        {
            var pms = SFSObject.NewInstance();
            pms.PutUtfString("msg", msg);
            pms.PutUtfString("zone_name", zone);
            pms.PutUtfString("gameName", gameName);
            pms.PutInt("roomID", roomID);
            pms.PutUtfString("password", password);
            foreach (var client in ClientsOf(userName))
                client.Dispatch(SFSEvent.INVITATION, new() { ["invitation"] = new Invitation(pms) });
        }

        public void Drop(string userName)
        {
            foreach (var client in ClientsOf(userName))
            {
                client.Disconnect();
                client.Dispatch(SFSEvent.CONNECTION_LOST, new());
            }
        }
    }
}
