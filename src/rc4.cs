/*
 * Implements the RC4 stream cipher. The constructor runs the key schedule once into box, and make
 * XORs data with a keystream generated from a private copy of box. Each call restarts from the
 * same state, so make is its own inverse for a given key.
 */
using System.Text;

class RC4
{
    /// <summary>
    /// Permutation of 0..255 built from the key. make only reads it, so one instance serves every
    /// call.
    /// </summary>
    public int[] box = new int[256];
    //////////////////////////////////////////////////////
    public RC4(string key)
    {
        byte[] bKey = Encoding.UTF8.GetBytes(key);
        int i;
        int j = 0;
        int t = 0;
        int iLen = bKey.Length;
        i = 0;
        while (i < 256)
        {
            box[i] = i;
            i = i + 1;
        }
        i = 0;
        while (i < 256)
        {
            // Key bytes are cycled with i % iLen, so a 3-byte key supplies bytes 0,1,2,0,1,2 and
            // so on.
            j = (j + box[i] + bKey[i % iLen]) % 256;
            t = box[j];
            box[j] = box[i];
            box[i] = t;
            i = i + 1;
        }
    }
    //////////////////////////////////////////////////////
    public byte[] make(byte[] data)
    {
        int a, i;
        int j = 0;
        int t = 0;
        int k = 0;
        int iLen = data.Length;
        byte[] cipherByte = new byte[iLen];
        //
        int[] mybox = new int[256];
        j = 0;
        while (j < 256)
        {
            // Working on a copy leaves box unchanged, so every call starts the keystream afresh.
            mybox[j] = box[j];
            j = j + 1;
        }
        //
        i = 0;
        while (i < iLen)
        {
            // j still holds 256 from the copy loop, so the first index is (256+1)%256 = 1. t acts
            // as the second index, starting from 0.
            j = (j + 1) % 256;
            t = (t + mybox[j]) % 256;
            a = mybox[t];
            mybox[t] = mybox[j];
            mybox[j] = a;

            // The keystream byte comes from the two swapped entries, and XOR with it both encrypts
            // and decrypts.
            k = mybox[(mybox[j] + mybox[t]) % 256];

            cipherByte[i] = (byte)(data[i] ^ k);
            i = i + 1;
        }

        return cipherByte;
    }
}
