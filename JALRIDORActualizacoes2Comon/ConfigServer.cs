namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// Um SQL Server de licenças. A password guarda-se sempre encriptada (EncriptedPassword);
    /// Password lê e escreve o texto simples.
    /// </summary>
    public class ConfigServer
    {
        public ConfigServer()
        {
        }

        public ConfigServer(string server, string login, string encriptedPassword, string database)
        {
            Server = server;
            Login = login;
            EncriptedPassword = encriptedPassword;
            Database = database;
        }

        public string Server { get; set; } = "";
        public string Login { get; set; } = "";
        public string Database { get; set; } = "";
        public string EncriptedPassword { get; set; } = "";

        public string Password
        {
            get { return MainMod.BlowfishDecrypt(EncriptedPassword, MainMod.benc); }
            set { EncriptedPassword = MainMod.BlowfishEncrypt(value, MainMod.benc); }
        }
    }
}
