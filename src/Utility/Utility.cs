/*
 * Shared helpers: the default server host, port and zone; an MD5 hex digest that Scene.SignIn
 * sends as the "pass" parameter; thousand-separated number formatting; scene loading; and a static
 * toggle for the Waiting indicator.
 */
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Syrevia.Utility
{
    public class Config
    {
        public static string SFS_DEFAULT_HOST = "127.0.0.1";
        public static int SFS_DEFAULT_TCP_PORT = 9933;
        public static string SFS_DEFAULT_ZONE = "TienLen";
    }

    public class Util
    {
        public static string CalculateMD5Hash(string input)
        {
            // Returns 32 lowercase hex characters of the UTF-8 bytes' MD5. A null input throws
            // ArgumentNullException.
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        public static void LoadTableGame(string zone)
        {
            AutoFade.LoadLevel(zone);
        }
    }

    public class Commons
    {
        public static string GetFriendlyNumber(double number)
        {
            // Invariant culture with no decimals: 50000 gives "50,000", 0 gives "0" and -1500
            // gives "-1,500".
            return number.ToString("#,##0", CultureInfo.InvariantCulture);
        }
    }

    public class AutoFade
    {
        public static void LoadLevel(string name)
        {
            Application.LoadLevel(name);
        }
    }

    public class Waiting : MonoBehaviour
    {
        /// <summary>
        /// Both methods look up the first Waiting in the scene and throw NullReferenceException
        /// when there is none.
        /// </summary>
        public static void Start()
        {
            FindObjectOfType<Waiting>().gameObject.SetActive(true);
        }

        public static void Stop()
        {
            FindObjectOfType<Waiting>().gameObject.SetActive(false);
        }
    }
}
