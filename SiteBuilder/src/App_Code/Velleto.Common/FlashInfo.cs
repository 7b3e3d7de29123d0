/*
 * Reads the pixel width and height of a SWF movie from its header. It checks the 8-byte signature,
 * wraps the rest in a zlib inflater when the first byte is 'C', then decodes the bit-packed
 * frame-size RECT. Both constructors end in Read, which sets the two fields once. The path
 * constructor opens and closes its own file, while the Stream constructor leaves closing to the
 * caller.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip.Compression.Streams;

namespace Velleto.Common
{
    /// <summary>
    /// 读取 SWF 文件头中的宽和高（FWS 未压缩，CWS zlib 压缩）
    /// </summary>
    public class FlashInfo
    {
        private int _Width;
        private int _Height;

        public int Width
        {
            get { return _Width; }
        }

        public int Height
        {
            get { return _Height; }
        }

        public FlashInfo(string path)
        {
            using (FileStream fs = File.OpenRead(path))
            {
                Read(fs);
            }
        }

        public FlashInfo(Stream stream)
        {
            Read(stream);
        }

        private void Read(Stream stream)
        {
            // Bytes 1 and 2 must be 'W' and 'S', and byte 0 chooses the compression; bytes 3 to 7
            // (version and file length) are read but not used.
            byte[] header = new byte[8];
            if (stream.Read(header, 0, 8) != 8 || header[1] != 'W' || header[2] != 'S')
                throw new Exception("不是有效的 SWF 文件");
            Stream body = stream;
            if (header[0] == 'C')
                body = new InflaterInputStream(stream) { IsStreamOwner = false };
            else if (header[0] != 'F')
                throw new Exception("不支持的 SWF 压缩格式");
            // RECT：5 位的位数 n，随后 Xmin、Xmax、Ymin、Ymax 各 n 位，单位 twip
            byte[] rect = new byte[17];
            // 17 bytes cover the largest RECT: 5 + 4 × 31 = 129 bits. The loop is needed because
            // Read, and the inflater's Read above all, may return fewer bytes than asked; a short
            // file leaves the rest as zeros.
            int got = 0, read;
            while (got < rect.Length && (read = body.Read(rect, got, rect.Length - got)) > 0)
                got += read;
            int bit = 0;
            // Reads n bits most-significant first and advances the shared bit cursor. bit >> 3
            // picks the byte and 7 - (bit & 7) the bit within it, so the four fields must be taken
            // in order.
            Func<int, int> take = n =>
            {
                int v = 0;
                for (int i = 0; i < n; i++, bit++)
                    v = (v << 1) | ((rect[bit >> 3] >> (7 - (bit & 7))) & 1);
                return v;
            };
            int nbits = take(5);
            int xmin = take(nbits), xmax = take(nbits), ymin = take(nbits), ymax = take(nbits);
            // A twip is 1/20 pixel: Xmin 0 and Xmax 11000 give a width of 550. Integer division
            // drops any remainder.
            _Width = (xmax - xmin) / 20;
            _Height = (ymax - ymin) / 20;
        }
    }
}
