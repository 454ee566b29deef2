/*
 * Holds one login's credentials, token and bookkeeping values, together with machine identifiers
 * read from AuthData when the object is built. The constructor also overwrites the static
 * ConnectSettings address list and index, so each new User changes connection settings shared by
 * all code.
 */
using Newtonsoft.Json;
using MyLog;
using System;
using RgAuthWcf;
using System.Linq;

namespace WCF
{
    public class User
    {
        public int? Id { get; set; }
        public string LoginUser { get; set; }
        public string PasswodUser { get; set; }
        public string Mac { get; set; }
        public string Sn_proc { get; set; }
        public string wmic { get; set; }
        public string Token { get; set; }
        public string Verint { get; set; }
        public DateTime Datalast { get; set; }
        public DateTime Data { get; set; }
        public int Confirmation { get; set; }
        public int id_insert_log { get; set; }
        public string rkey { get; set; }
        public bool rentalgames_connect { get; set; }

        public int Club = 1;
        public User(string loginUser, string passwodUser, string token, string[] adressList, int adress_nomber)
        {
            Id = 0;
            LoginUser = loginUser;
            PasswodUser = passwodUser;
            Token = token;
            // These hardware identifiers are captured once here and are not refreshed later.
            Mac = AuthData.MacGet();
            Sn_proc = AuthData.IdProc();
            wmic = AuthData.GetWMIC();
            id_insert_log = 0;
            // ToList throws if adressList is null, and it runs after the other fields are already
            // set.
            ConnectSettings.adressList = adressList.ToList();
            ConnectSettings.adress_nomber = adress_nomber;              
        }
    }
}
