/*
 * Reads the whole input file, encrypts or decrypts it with BinFile as the first argument selects,
 * and writes the result to the output path.
 */
using System;
using System.IO;
using BinFileUtility;

namespace Example
{
  public static class Program
  {
    public static int Main(string[] args)
    {
      if (args.Length != 3 || (args[0] != "encrypt" && args[0] != "decrypt"))
      {
        Console.Error.WriteLine("usage: Example encrypt|decrypt <input> <output>");
        return 2;
      }
      var input = File.ReadAllBytes(args[1]);
      var output = args[0] == "encrypt" ? BinFile.encryptFile(input) : BinFile.decryptFile(input);
      // Null marks malformed input; exit code 1 keeps it apart from usage errors (2).
      if (output == null)
      {
        Console.Error.WriteLine(args[1] + " is not a valid file");
        return 1;
      }
      File.WriteAllBytes(args[2], output);
      return 0;
    }
  }
}
