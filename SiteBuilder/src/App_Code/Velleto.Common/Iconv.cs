/*
 * Converts text between Traditional and Simplified Chinese by calling the native libopencc
 * library. Each Trans call opens an OpenCC converter for the chosen config and converts the UTF-8
 * bytes. It then copies the zero-terminated result back into a .NET string. Finally it frees the
 * result and closes the converter in nested finally blocks, so both are released even when a step
 * throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Velleto.Common
{
    /// <summary>
    /// 繁简转换，交给 OpenCC（libopencc）完成
    /// </summary>
    public class Iconv
    {
        [DllImport("libopencc.so.1.1")]
        private static extern IntPtr opencc_open(string configFileName);

        [DllImport("libopencc.so.1.1")]
        private static extern IntPtr opencc_convert_utf8(IntPtr opencc, byte[] input, UIntPtr length);

        [DllImport("libopencc.so.1.1")]
        private static extern void opencc_convert_utf8_free(IntPtr str);

        [DllImport("libopencc.so.1.1")]
        private static extern int opencc_close(IntPtr opencc);

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="strin">源字符串</param>
        /// <param name="mode">1：繁体转简体；其它：简体转繁体</param>
        public static string Trans(string strin, int mode)
        {
            // A converter is opened and closed on every call, so calls share no native state. A
            // failed open is detected by comparing with -1, not with zero.
            IntPtr cc = opencc_open(mode == 1 ? "t2s.json" : "s2t.json");
            if (cc == new IntPtr(-1))
                throw new Exception("OpenCC 无法打开转换配置");
            try
            {
                byte[] input = Encoding.UTF8.GetBytes(strin);
                // The length is passed explicitly, so the byte array needs no terminating zero.
                IntPtr output = opencc_convert_utf8(cc, input, new UIntPtr((uint)input.Length));
                if (output == IntPtr.Zero)
                    throw new Exception("OpenCC 转换失败");
                try
                {
                    // Counts bytes up to the terminating zero, because the native result is a C
                    // string of unknown length; for example, two Chinese characters in UTF-8 give
                    // len 6.
                    int len = 0;
                    while (Marshal.ReadByte(output, len) != 0) len++;
                    byte[] bytes = new byte[len];
                    Marshal.Copy(output, bytes, 0, len);
                    return Encoding.UTF8.GetString(bytes);
                }
                finally
                {
                    // The buffer belongs to OpenCC and must be released with its own free
                    // function, and only after Marshal.Copy has taken the bytes.
                    opencc_convert_utf8_free(output);
                }
            }
            finally
            {
                opencc_close(cc);
            }
        }
    }
}
