/*
 * Returns the MD5 digest of a string's UTF-8 bytes as a lowercase hexadecimal string. Each of the
 * 16 hash bytes is written as two digits.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;

[NotConverted, NotRenamed]
public static class MD5Wrapper
{

	[NotRenamed]
	public static string Md5Sum(string strToEncrypt)
	{
		UTF8Encoding ue = new UTF8Encoding();
		byte[] bytes = ue.GetBytes(strToEncrypt);
 
		// hash bytes
		MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
 
		// Convert the hash bytes to a string (base 16)
		string hashString = "";
 
		for (int i = 0; i < hashBytes.Length; i++)
		{
		    // Convert.ToString in base 16 drops leading zeros, so byte 0x0A becomes "a" and
		    // PadLeft restores it to "0a".
		    hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
 
		return hashString.PadLeft(32, '0');
	}
}
