using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Valrolor.DriveManager.Service
{
  /// <summary>
  /// Rijndael /Aes symmetric key encryption class. Encypted data is portable accross other Framework platforms such as Java.
  /// Ensure the KEY and IV are the same at both encrpytion and decrption end.
  /// </summary>
  class EncryptDecrypt
  {
    #region encryption / decryption - static methods

    /// <summary>
    /// Encrypts clear data using a supplied Key and IV
    /// </summary>
    /// <param name="clearData">Data to be encrypted</param>
    /// <param name="Key">Key to use for encryption</param>
    /// <param name="IV">IV to use for encryption</param>
    /// <returns></returns>
    public static byte[] Encrypt(byte[] clearData, byte[] Key, byte[] IV)
    {
      MemoryStream ms = new MemoryStream();

      Rijndael alg = Rijndael.Create();
      alg.Key = Key;
      alg.IV = IV;

      CryptoStream cs = new
          CryptoStream(ms, alg.CreateEncryptor(), CryptoStreamMode.Write);

      cs.Write(clearData, 0, clearData.Length);
      cs.Close();

      return ms.ToArray();
    }

    /// <summary>
    /// Encrypts text using a supplied password
    /// </summary>
    /// <param name="clearText">Text to encrypt</param>
    /// <param name="Password">Password</param>
    /// <returns></returns>
    public static string Encrypt(string clearText, string Password)
    {
      byte[] clearBytes = Encoding.Unicode.GetBytes(clearText);
      byte[] IV = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, IV);
      return Convert.ToBase64String(Encrypt(clearBytes, pdb.GetBytes(32), pdb.GetBytes(16)));
    }

    /// <summary>
    /// Encrypts data using the supplied key and IV
    /// </summary>
    /// <param name="clearData"></param>
    /// <param name="Password"></param>
    /// <returns></returns>
    public static byte[] Encrypt(byte[] clearData, string Password)
    {
      byte[] IV = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, IV);
      return Encrypt(clearData, pdb.GetBytes(32), pdb.GetBytes(16));
    }

    /// <summary>
    /// Encrypts the contents of a file using a supplied Password
    /// </summary>
    /// <param name="fileIn"></param>
    /// <param name="fileOut"></param>
    /// <param name="Password"></param>
    public static void Encrypt(string fileIn, string fileOut, string Password)
    {
      FileStream fin = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
      FileStream fout = new FileStream(fileOut, FileMode.Create, FileAccess.Write);

      byte[] IV = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, IV);

      Rijndael alg = Rijndael.Create();
      alg.Key = pdb.GetBytes(32);
      alg.IV = pdb.GetBytes(16);

      CryptoStream cs = new
          CryptoStream(fout, alg.CreateEncryptor(), CryptoStreamMode.Write);


      int bufferLen = 4096;
      byte[] buffer = new byte[bufferLen];
      int bytesRead;

      do
      {
        bytesRead = fin.Read(buffer, 0, bufferLen);
        cs.Write(buffer, 0, bytesRead);
      } while (bytesRead != 0);

      cs.Close();
      fin.Close();

    }
    /// <summary>
    /// Decrypts data using a supplied Key and IV
    /// </summary>
    /// <param name="cipherData">Data to be decrypted</param>
    /// <param name="Key">Key/Password to use for decryption</param>
    /// <param name="IV">IV/Vector/Salt to use for decryption</param>
    /// <returns></returns>
    public static byte[] Decrypt(byte[] cipherData, byte[] Key, byte[] IV)
    {
      MemoryStream ms = new MemoryStream();

      Rijndael alg = Rijndael.Create();

      alg.Key = Key;
      alg.IV = IV;

      CryptoStream cs = new
          CryptoStream(ms, alg.CreateDecryptor(), CryptoStreamMode.Write);

      cs.Write(cipherData, 0, cipherData.Length);

      cs.Close();

      return ms.ToArray();
    }

    /// <summary>
    /// Decrypts text using a supplied Password
    /// </summary>
    /// <param name="cipherText">Encrypted text to decrypt</param>
    /// <param name="Password">Password to use for decryption</param>
    /// <returns></returns>
    public static string Decrypt(string cipherText, string Password)
    {
      byte[] cipherBytes = Convert.FromBase64String(cipherText);
      byte[] IV = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, IV);
      byte[] decryptedData = Decrypt(cipherBytes, pdb.GetBytes(32), pdb.GetBytes(16));
      return Encoding.Unicode.GetString(decryptedData);
    }

    /// <summary>
    /// Decrypts data using a supplied Password
    /// </summary>
    /// <param name="cipherData">Data to be decrypted</param>
    /// <param name="Password">Password to use for decryption</param>
    /// <returns></returns>
    public static byte[] Decrypt(byte[] cipherData, string Password)
    {
      byte[] IV = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, IV);
      return Decrypt(cipherData, pdb.GetBytes(32), pdb.GetBytes(16));
    }

    /// <summary>
    /// Decrypts a file using a supplied Password
    /// </summary>
    /// <param name="fileIn"></param>
    /// <param name="fileOut"></param>
    /// <param name="Password"></param>
    public static void Decrypt(string fileIn, string fileOut, string Password)
    {
      FileStream fin = new FileStream(fileIn, FileMode.Open, FileAccess.Read);
      FileStream fout = new FileStream(fileOut, FileMode.Create, FileAccess.Write);

      byte[] IV = Encoding.ASCII.GetBytes("<SALT_PLACEHOLDER>");
      PasswordDeriveBytes pdb = new PasswordDeriveBytes(Password, IV);

      Rijndael alg = Rijndael.Create();
      alg.Key = pdb.GetBytes(32);
      alg.IV = pdb.GetBytes(16);

      CryptoStream cs = new
          CryptoStream(fout, alg.CreateDecryptor(), CryptoStreamMode.Write);


      int bufferLen = 4096;
      byte[] buffer = new byte[bufferLen];
      int bytesRead;

      try
      {
        do
        {
          bytesRead = fin.Read(buffer, 0, bufferLen);
          cs.Write(buffer, 0, bytesRead);

        } while (bytesRead != 0);

        cs.Close();
      }
      finally
      {
        fin.Close();
        fout.Close();
      }

    }
    #endregion encryption / decryption - static methods
  }
}
