/*
 * ZipBytes writes data as the single entry ENTRY_NAME, encrypted with the password at the given
 * compression level. UnzipBytes reads the first entry back with the same password.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Plugin
{
    /// <summary>
    /// 压缩数据: a zip archive of one password-protected entry
    /// </summary>
    public static class ZipUtils
    {
        private static readonly string ENTRY_NAME = "data";

        public static byte[] ZipBytes(byte[] data, string password, int level)
        {
            MemoryStream memStream = new MemoryStream();
            using (ZipOutputStream zipStream = new ZipOutputStream(memStream))
            {
                zipStream.Password = password;
                zipStream.SetLevel(level);
                zipStream.PutNextEntry(new ZipEntry(ENTRY_NAME));
                zipStream.Write(data, 0, data.Length);
                zipStream.CloseEntry();
            }
            // Disposing the zip stream finishes the archive and closes memStream;
            // MemoryStream.ToArray still works after close.
            return memStream.ToArray();
        }

        public static byte[] UnzipBytes(byte[] data, string password)
        {
            using (ZipInputStream zipStream = new ZipInputStream(new MemoryStream(data)))
            {
                zipStream.Password = password;
                // An archive with no entries gives null, not an empty array; entries after the
                // first are ignored.
                if (zipStream.GetNextEntry() == null)
                {
                    return null;
                }
                MemoryStream memStream = new MemoryStream();
                zipStream.CopyTo(memStream);
                return memStream.ToArray();
            }
        }
    }
}
