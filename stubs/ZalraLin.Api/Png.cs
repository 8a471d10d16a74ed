// Stands in for the ZalraLin backend (not to be had): placeholder images (PNG, SVG) and coupon barcodes, drawn in code.
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace ZalraLin.Api
{
    internal static class Png
    {
        // A solid image whose colour comes from the name, so each URL gets its own.
        public static byte[] Solid(string name, int width, int height)
        {
            var hash = Hash(name);
            var row = new byte[1 + width * 3];
            for (var x = 0; x < width; x++)
            {
                row[1 + x * 3] = (byte)hash;
                row[2 + x * 3] = (byte)(hash >> 8);
                row[3 + x * 3] = (byte)(hash >> 16);
            }
            return Encode(width, height, 2, Enumerable.Repeat(row, height).SelectMany(r => r).ToArray());
        }

        // Black/white bars, two pixels per bit of the code, with a quiet zone.
        public static byte[] Barcode(string code)
        {
            var bits = Encoding.ASCII.GetBytes(code ?? string.Empty).SelectMany(b => Enumerable.Range(0, 8).Select(i => (b >> (7 - i) & 1) == 1)).ToArray();
            var row = new byte[1].Concat(Enumerable.Repeat((byte)255, 10))
                .Concat(bits.SelectMany(bit => Enumerable.Repeat(bit ? (byte)0 : (byte)255, 2)))
                .Concat(Enumerable.Repeat((byte)255, 10)).ToArray();
            return Encode(row.Length - 1, 40, 0, Enumerable.Repeat(row, 40).SelectMany(r => r).ToArray());
        }

        public static string Svg(string name) =>
            $"<svg xmlns=\"http://www.w3.org/2000/svg\" width=\"24\" height=\"24\"><circle cx=\"12\" cy=\"12\" r=\"10\" fill=\"#{Hash(name) & 0xFFFFFF:x6}\"/></svg>";

        private static uint Hash(string text) => text.Aggregate(2166136261u, (h, ch) => (h ^ ch) * 16777619);

        private static byte[] Encode(int width, int height, byte colorType, byte[] rows)
        {
            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BigEndian(width).Concat(BigEndian(height)).Concat(new byte[] { 8, colorType, 0, 0, 0 }).ToArray());
            using (var data = new MemoryStream())
            {
                using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
                {
                    zlib.Write(rows);
                }
                Chunk(png, "IDAT", data.ToArray());
            }
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void Chunk(Stream png, string type, byte[] data)
        {
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(BigEndian(data.Length));
            png.Write(body);
            png.Write(BigEndian((int)Crc(body)));
        }

        private static uint Crc(byte[] bytes)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in bytes)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }

        private static byte[] BigEndian(int value) => new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value };
    }
}
