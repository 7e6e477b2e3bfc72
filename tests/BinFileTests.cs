/*
 * Checks BinFile's round trip, its output layout and its rejection of malformed input, using
 * plaintexts built by makePlain. Encrypted output is the plaintext plus a 49-byte prefix.
 */
using System;
using System.Security.Cryptography;
using BinFileUtility;
using Xunit;

namespace BinFileUtility.Tests
{
  public class BinFileTests
  {
    // 384-byte header, then x and y bytes of chunk 1 and 2, each behind its length
    private static byte[] makePlain(int x, int y)
    {
      var plain = new byte[392 + x + y];
      new Random(1).NextBytes(plain);
      BitConverter.GetBytes(x).CopyTo(plain, 384);
      BitConverter.GetBytes(y).CopyTo(plain, 388 + x);
      return plain;
    }

    [Fact]
    public void encryptThenDecryptGivesInputBack()
    {
      var plain = makePlain(5, 7);
      var encrypted = BinFile.encryptFile(plain);
      Assert.Equal(plain.Length + 49, encrypted.Length);
      Assert.NotEqual(plain, encrypted[49..]);
      Assert.Equal(plain, BinFile.decryptFile(encrypted));
    }

    [Fact]
    public void headerHoldsMd5OfEachChunk()
    {
      var plain = makePlain(5, 7);
      var encrypted = BinFile.encryptFile(plain);
      // The prefix is one byte and then three MD5 digests. With makePlain(5, 7), chunk 1 spans
      // 388..393 and chunk 2 spans 397..404, so the length fields are left out.
      Assert.Equal(MD5.HashData(plain[..384]), encrypted[1..17]);
      Assert.Equal(MD5.HashData(plain[388..393]), encrypted[17..33]);
      Assert.Equal(MD5.HashData(plain[397..]), encrypted[33..49]);
    }

    [Fact]
    public void decryptOfZeroDataWithBaseZeroGivesKeystreamPerChunk()
    {
      var encrypted = new byte[49 + 396];
      BitConverter.GetBytes(2).CopyTo(encrypted, 49 + 384);
      // The second length goes at 390: the 384-byte header, then the 4-byte length, then 2 bytes
      // of chunk 1.
      BitConverter.GetBytes(2).CopyTo(encrypted, 49 + 390);
      var plain = BinFile.decryptFile(encrypted);
      Assert.Equal(new byte[] { 7, 154, 181 }, plain[..3]);
      // The length fields come back unchanged, and from all-zero data each chunk starts with the
      // same bytes as the header.
      Assert.Equal(new byte[] { 2, 0, 0, 0, 7, 154, 2, 0, 0, 0, 7, 154 }, plain[384..]);
    }

    [Fact]
    public void malformedInputGivesNull()
    {
      var plain = makePlain(5, 7);
      // Rejected inputs are too short for the header plus the first length, a truncated chunk, a
      // missing prefix, and the same faults behind the prefix.
      Assert.Null(BinFile.encryptFile(new byte[387]));
      Assert.Null(BinFile.encryptFile(plain[..^1]));
      Assert.Null(BinFile.decryptFile(new byte[48]));
      Assert.Null(BinFile.decryptFile(new byte[49 + 387]));
      Assert.Null(BinFile.decryptFile(BinFile.encryptFile(plain)[..^1]));
    }
  }
}
