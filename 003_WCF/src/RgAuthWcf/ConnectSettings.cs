using System.Collections.Generic;

namespace RgAuthWcf
{
    /// <summary>
    /// Both fields are static, so constructing a User overwrites them for every caller in the
    /// process.
    /// </summary>
    public class ConnectSettings
    {
        public static List<string> adressList; //адреса серверов, задаются конструктором User
        public static int adress_nomber; //номер текущего сервера из adressList
    }
}
