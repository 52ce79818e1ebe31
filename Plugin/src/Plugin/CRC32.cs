/*
 * Computes the reflected CRC-32 with polynomial 0xEDB88320 and 0xFFFFFFFF as both seed and final
 * XOR, over a string's UTF-8 bytes, a byte array or a whole file. The string and file routines
 * both end in the byte-array routine. That routine uses a 256-entry table, which is built on first
 * use and kept for later calls.
 */
using System.Text;
using System.IO;
using ICSharpCode.SharpZipLib.BZip2;
using UnityEngine;

namespace Plugin
{
    /// <summary>
    /// crc32校验
    /// </summary>
    public static class CRC32
    {
        private static ulong[] _Crc32Table = null;
        public const uint DefaultPolynomial = 0xedb88320;
        public const uint DefaultSeed = 0xFFFFFFFF;
        // 根据输入字符串计算CRC校验码
        public static uint crc32(string sInputString)
        {
            _GenCRC32Table();
            byte[] buffer = Encoding.UTF8.GetBytes(sInputString);
            return crc32(buffer);
        }
        // 根据输入的Byte数组计算CRC校验码
        public static uint crc32(byte[] buffer)
        {
            _GenCRC32Table();
            ulong ulCRC = DefaultSeed;
            int iLen = buffer.Length;
            for (int i = 0; i < iLen; i++)
            {
                // Each byte indexes the table with the low byte of the running value XOR the input
                // byte, and the rest of the value, shifted right by 8, is XORed in; an empty
                // buffer gives 0xFFFFFFFF ^ 0xFFFFFFFF = 0.
                ulCRC = (ulCRC >> 8) ^ _Crc32Table[(ulCRC & 0xFF) ^ buffer[i]];
            }
            return (uint)(ulCRC ^ DefaultSeed);
        }
        // 根据文件内容计算CRC校验码
        public static uint fileCrc32(string fileName)
        {
            FileStream oFileStream = File.Exists(fileName) ? new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read) : null;
            // A missing file logs an error and returns 0, the same value an empty file yields, so
            // a caller cannot tell the two apart by the result.
            if (null == oFileStream)
            {
                Debug.LogError("打开文件[" + fileName + "]失败");
               return 0;
            }
            BinaryReader oBinaryStream = new BinaryReader(oFileStream);
            byte[] oReadBuffer = oBinaryStream.ReadBytes((int)oFileStream.Length);
            uint iCrcValue = crc32(oReadBuffer);
            oBinaryStream.Close();
            oFileStream.Close();
            return iCrcValue;
        }
        //生成CRC32码表
        private static void _GenCRC32Table()
        {
            if (null != _Crc32Table) return;
            _Crc32Table = new ulong[256];
                
            ulong crcTmp;
            for (int i = 0; i < 256; i++)
            {
                // Entry i is byte i run through eight shift steps, XORing in the polynomial
                // whenever the bit shifted out is 1.
                crcTmp = (ulong)i;
                for (int j = 8; j > 0; j--)
                {
                    if ((crcTmp & 1) == 1) crcTmp = (crcTmp >> 1) ^ DefaultPolynomial;
                    else crcTmp >>= 1;
                }
                _Crc32Table[i] = crcTmp;
            }
        }

    }
}
