using System.Drawing;

namespace ActualizacoesServerSCM.Properties
{
    /// <summary>
    /// As imagens dos botões: a arte original não existe, cada uma é uma imagem em branco
    /// (placeholder) do seu tamanho.
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap cancel_24 => new Bitmap(24, 24);
        internal static Bitmap cancel_241 => new Bitmap(24, 24);
        internal static Bitmap ok_24 => new Bitmap(24, 24);
        internal static Bitmap save_24 => new Bitmap(24, 24);
        internal static Bitmap delete_24 => new Bitmap(24, 24);
        internal static Bitmap refresh_24 => new Bitmap(24, 24);
        internal static Bitmap update_24 => new Bitmap(24, 24);
        internal static Bitmap diponibilizar_24 => new Bitmap(24, 24);
        internal static Bitmap download_24 => new Bitmap(24, 24);
        internal static Bitmap Settings32 => new Bitmap(32, 32);
        internal static Bitmap stop_32 => new Bitmap(32, 32);
        internal static Bitmap start_32 => new Bitmap(32, 32);
        internal static Bitmap ServerUpdate_32 => new Bitmap(32, 32);
        internal static Bitmap exit_32 => new Bitmap(32, 32);
    }
}
