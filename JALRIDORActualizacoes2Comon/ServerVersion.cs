namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// A versão desta compilação do servidor de actualizações.
    /// </summary>
    public class ServerVersion
    {
        public string ServiceVersion()
        {
            return typeof(ServerVersion).Assembly.GetName().Version.ToString();
        }
    }
}
