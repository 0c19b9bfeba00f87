/*
 * Command-line front end: with at least three arguments, the first one picks encrypting or
 * decrypting a text with a passphrase, or checking licence keys for a server. Anything else prints
 * the usage text.
 */
using System;
using System.Collections;
using System.Globalization;
using RateBL;

namespace RateBL.Example
{
    class Program
    {
        static void Main(string[] args)
        {
            // With fewer than three arguments the switch gets the empty string and falls to the
            // usage text, because each command needs two values after its name.
            switch (args.Length > 2 ? args[0] : "")
            {
                case "encrypt":
                    Console.WriteLine(Simple3Des.Encrypt(args[1], args[2]));
                    break;
                case "decrypt":
                    Console.WriteLine(Simple3Des.Decrypt(args[1], args[2]));
                    break;
                case "check":
                    // Every argument from the third on becomes one key per line, the form readXL
                    // is called with in the tests; for "check S K1 K2" it gets "K1", a new line,
                    // "K2", and server S.
                    ArrayList licences = CheckLicense.GetInstance().readXL(string.Join(Environment.NewLine, args, 2, args.Length - 2), args[1], false);
                    if (licences == null)
                    {
                        Console.WriteLine("No licence found.");
                        break;
                    }
                    foreach (LicenseData ld in licences)
                    {
                        Console.WriteLine(ld.Key + " " + ld.Status + " " + ld.Type + " " + ld.Server + " " + ld.ExpiryDate.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture));
                    }
                    break;
                default:
                    Console.WriteLine("Usage: encrypt TEXT PASSPHRASE | decrypt CIPHER PASSPHRASE | check SERVER KEY...");
                    break;
            }
        }
    }
}
