/*
 * Wraps the shared RC4 instance for text. Encoding turns UTF-8 bytes into cipher bytes and then
 * into an uppercase hex string, and decoding runs the same steps backwards. RC4.make restarts from
 * the same key state on each call, so applying it twice restores the input. This is what lets
 * DecodeRC4 undo EncodeRC4.
 */
using System;
using System.Text;
using System.Security.Cryptography;

public class Rc4Helper
{
    public static byte[] hexStringToBytes(String hexString)
    {
        if (hexString == null || hexString == String.Empty)
        {
            return null;
        }
        hexString = hexString.ToUpper();
        // Two hex digits make one byte, and an odd trailing digit is dropped, so "ABC" yields the
        // single byte 0xAB.
        int length = hexString.Length / 2;
        char[] hexChars = hexString.ToCharArray();
        byte[] d = new byte[length];
        for (int i = 0; i < length; i++)
        {
            int pos = i * 2;
            d[i] = (byte)(charToByte(hexChars[pos]) << 4 | charToByte(hexChars[pos + 1]));
        }
        return d;
    }

    private static byte charToByte(char c)
    {
        // A digit's position in the table is its nibble value. The input was uppercased first, so
        // lowercase digits map as well.
        return (byte)"0123456789ABCDEF".IndexOf(c);
    }

    public static String bytesToHexString(byte[] src)
    {
        StringBuilder stringBuilder = new StringBuilder(String.Empty);
        if (src == null || src.Length <= 0)
        {
            return null;
        }
        for (int i = 0; i < src.Length; i++)
        {
            int v = src[i] & 0xFF;
            String hv = v.ToString("X");
            // Single-digit values are padded, so 10 gives "A" and is written as "0A", keeping two
            // characters per byte.
            if (hv.Length < 2)
            {
                stringBuilder.Append(0);
            }
            stringBuilder.Append(hv);
        }
        return stringBuilder.ToString();
    }

    public static string DecodeRC4(string hexString)
    {
        return Encoding.UTF8.GetString(mRC.make(hexStringToBytes(hexString)));
    }
    public static string EncodeRC4(string input)
    {
          return bytesToHexString(mRC.make(Encoding.UTF8.GetBytes(input)));
    }
    static private RC4 mRC = new RC4("RC4_KEY_PLACEHOLDER");

}
