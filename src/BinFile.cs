/*
 * Wraps a byte buffer in a 49-byte prefix, XOR-masks its regions with a keystream seeded from one
 * byte, and reverses that. encryptFile reads the region sizes from the plain input, writes the
 * prefix (seed byte plus three MD5 digests), copies the input after it, then masks the 384-byte
 * header and both chunk bodies. decryptFile drops the prefix and reapplies the same mask using the
 * stored seed. Both return null on any exception.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace BinFileUtility
{
  public static class BinFile
  {
    private static int getBaseValue()
    {
      // Seed byte taken from the current time.
      var timeTicks = DateTime.Now.Ticks >> 23;
      return (int)timeTicks % 0xff;
    }

    // bytes 0-383           384 bytes header
    // bytes 384-387         4 bytes int32 - chunk 1 length
    // bytes 388-(388+x-1)   x bytes - chunk 1 data
    // bytes (388+x)-(388+x+3)
    //                       4 bytes int32 - chunk 2 length
    // bytes (392+x)-(392+x+y-1)
    //                       y bytes - chunk 2 data
    private static int[] getChunkSizes(byte[] input)
    {
      int[] chunkSize = new int[3];
      chunkSize[0] = 0x180;
      // read 4 byte integer, [0x180,0x183]
      chunkSize[1] = BitConverter.ToInt32(input, chunkSize[0]);
      // The second length sits right after chunk 1's body, e.g. chunk 1 of 10 bytes puts it at
      // 394.
      chunkSize[2] = BitConverter.ToInt32(input, chunkSize[0] + chunkSize[1] + 4);
      return chunkSize;
    }

    // byte 0           security base value
    // byte 1-16      md5 hash of header
    // byte 17-32     md5 hash of chunk 1
    // byte 33-48     md5 hash of chunk 2
    private static void generateHeader(byte[] input, byte[] output, int[] chunkSize)
    {
      using (var md5 = MD5.Create())
      {
        output[0] = (byte)getBaseValue();
        // Digests cover the unmasked input.
        var hash = md5.ComputeHash(input, 0, chunkSize[0]);
        Buffer.BlockCopy(hash, 0, output, 1, hash.Length);
        hash = md5.ComputeHash(input, chunkSize[0] + 4, chunkSize[1]);
        Buffer.BlockCopy(hash, 0, output, 17, hash.Length);
        hash = md5.ComputeHash(input, chunkSize[0] + chunkSize[1] + 8, chunkSize[2]);
        Buffer.BlockCopy(hash, 0, output, 33, hash.Length);
      }

    }

    public static byte[] decryptFile(byte[] input)
    {
      byte[] output = null;
      try
      {
        // Inputs shorter than 49 bytes give a negative size, which throws and yields null.
        output = new byte[input.Length - 49];
        Buffer.BlockCopy(input, 49, output, 0, output.Length);

        int[] chunkSize = getChunkSizes(output);

        UInt32 r;
        int offset = 0;
        for (int i = 0; i < 3; i++)
        {
          // The keystream restarts from the seed for each region, e.g. seed 3 gives 70, then 202.
          r = input[0];
          for (int j = 0; j < chunkSize[i]; j++)
          {
            r = r * 21 + 7;
            r &= 0x7fff;
            output[offset++] ^= (byte)(r % 255);
          }
          // skip length
          offset += 4;
        }
      }
      catch (Exception)
      {
        return null;
      }
      return output;
    }

    public static byte[] encryptFile(byte[] input)
    {
      byte[] output = null;
      try
      {
        output = new byte[input.Length + 49];
        int[] chunkSize = getChunkSizes(input);
        generateHeader(input, output, chunkSize);
        Buffer.BlockCopy(input, 0, output, 49, input.Length);
        UInt32 r;
        int offset = 49;
        for (int i = 0; i < 3; i++)
        {
          r = output[0];
          for (int j = 0; j < chunkSize[i]; j++)
          {
            r = r * 21 + 7;
            r &= 0x7fff;
            output[offset] ^= (byte)(r % 255);
            offset++;
          }
          offset += 4;
        }
      }
      catch (Exception)
      {
        return null;
      }
      return output;
    }
  }
}
