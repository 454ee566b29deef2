namespace WCF;

public class Adress
{
    /// <summary>
    /// Server addresses for the client to use. Keep the same port on every entry unless the servers
    /// change.
    /// </summary>
    public static string[] adressList = new[]
    {
        "https://wcf.primary.example:34276",//Первый основной сервер
        "https://wcf.secondary.example:34276", //Второй основной сервер
        "https://wcf2.primary.example:34276", //fault-tolerance центр - резервный сервер
        "https://wcf2.secondary.example:34276"
    };
}
