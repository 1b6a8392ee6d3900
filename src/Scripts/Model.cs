/*
 * Process-wide state and stored user data. ApplicationModel keeps a pending bonus amount and its
 * message, AwardItem describes one award, and GameUserData reads and writes string values in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scripts.Model
{
    public class ApplicationModel
    {
        public static int bonusCoin;
        public static string messageBonusCoin = string.Empty;
    }

    public class AwardItem
    {
        public double price;
        public string picture;
        public string code;
        public string des;
        public Button.ButtonClickedEvent buy;
    }

    public class GameUserData
    {
        /// <summary>
        /// Each getter returns an empty string for a key that was never set, because
        /// PlayerPrefs.GetString defaults to that.
        /// </summary>
        public static string getUserToken() { return PlayerPrefs.GetString("userToken"); }
        public static string getUserID() { return PlayerPrefs.GetString("userID"); }
        public static string getUserName() { return PlayerPrefs.GetString("userName"); }
        public static string getPassword() { return PlayerPrefs.GetString("password"); }
        public static string getLoginType() { return PlayerPrefs.GetString("loginType"); }
        public static string getSocialName() { return PlayerPrefs.GetString("socialName"); }
        public static string getSocialID() { return PlayerPrefs.GetString("socialID"); }
        /// <summary>
        /// Scene.SignIn stores the values these getters read under the same keys, for example
        /// "userToken" and "userID".
        /// </summary>
        public static void setEnterGame(string name) { PlayerPrefs.SetString("enterGame", name); }
    }
}
