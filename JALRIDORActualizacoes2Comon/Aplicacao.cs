/*
 * Holds the details of one application file offered for download. Every value is fixed by the
 * constructor except DownloadApp, so whether to download the file can still change after the
 * object is built.
 */
using System;
using System.Drawing;
using System.IO;

namespace JALRIDORActualizacoes2Comon
{
    /// <summary>
    /// Uma aplicação que o serviço de actualizações disponibiliza para download.
    /// </summary>
    public class Aplicacao
    {
        public Aplicacao(string fileName, string fileDescription, DateTime fileDateTime, int fileSize, string fileVersion, string parent, Bitmap fileIcon, bool downloadApp)
        {
            FileName = fileName;
            FileDescription = fileDescription;
            FileDateTime = fileDateTime;
            FileSize = fileSize;
            FileVersion = fileVersion;
            Parent = parent;
            FileIcon = fileIcon;
            DownloadApp = downloadApp;
        }

        public string FileName { get; }
        public string FileDescription { get; }
        public DateTime FileDateTime { get; }
        public int FileSize { get; }
        public string FileVersion { get; }
        public string Parent { get; }
        public Bitmap FileIcon { get; }
        /// <summary>
        /// This is the only writable property. Callers toggle it on an existing instance.
        /// </summary>
        public bool DownloadApp { get; set; }

        /// <summary>O nome do ficheiro sem a extensão.</summary>
        public string FileNameSExt => Path.GetFileNameWithoutExtension(FileName);
    }
}
