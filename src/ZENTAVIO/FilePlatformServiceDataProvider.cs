/*
 * Keeps one PlatformServiceData as encrypted JSON in the app's persistent data folder and holds
 * the last loaded copy in memory. GetData reads the file only on the first call or when
 * forceReload is set. A missing file, a null parse result or any exception yields a new empty
 * object, which becomes the cache. SaveData serializes, encrypts and overwrites the file without
 * replacing the cache.
 */
using System;
using System.IO;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


namespace ZENTAVIO
{
	/// <summary>
	/// saves data to a file that is encrypted
	/// </summary>
	public class FilePlatformServiceDataProvider : IPlatformServiceDataProvider
	{	
		private PlatformServiceData cachedData;
		/// <summary>
		/// Reading and writing both use this path, so it must stay the same between runs for saved
		/// data to be found again.
		/// </summary>
		private string DataPath{ get{ return Application.persistentDataPath + "/gamedata.dat"; } }
		private string DataKey{ get{ return "DATA_KEY_PLACEHOLDER"; } }
		private static byte[] Salt{ get{ return new byte[] { 0,0,0,0,0,0,0,0 }; } }


		public FilePlatformServiceDataProvider()
		{
		}


		public PlatformServiceData GetData( bool forceReload = false )
		{
			// Callers get the cached instance itself, so any changes they make are seen by later
			// GetData calls without a reload.
			if( cachedData == null || forceReload )
			{
				try
				{
					// create a new one if we dont have any stored
					if( !File.Exists( DataPath ) )
					{
						// No file is written here; the empty object exists only in memory until
						// SaveData is called.
						cachedData = new PlatformServiceData();
						return cachedData;
					}

					var encoded = File.ReadAllBytes( DataPath );
					var decrypted = Decrypt( encoded, DataKey );
					cachedData = JsonUtil.FromJson< PlatformServiceData >( decrypted );

					// make sure the data is valid
					if( cachedData == null )
						cachedData = new PlatformServiceData();
				}
				catch( Exception e )
				{
					// some abnormal exception. Is there anything else we can do to fix?
					Debug.LogException( e );
					// A read, decrypt or parse that throws is logged and replaced with empty data,
					// and the next SaveData overwrites the file with it.
					cachedData = new PlatformServiceData();
				}
			}

			return cachedData;
		}


		public bool SaveData( PlatformServiceData data )
		{
			try
			{
				// serialize, encrypt and save to file
				var jsonString = JsonUtil.ToJson( data );
				var bytesToEncrypt = Encoding.UTF8.GetBytes( jsonString );
				var encoded = Encrypt( bytesToEncrypt, DataKey );
				File.WriteAllBytes( DataPath, encoded );
			}
			catch( Exception e )
			{
				Debug.LogException( e );
				return false;
			}

			return true;
		}
			

		#region RC2 Encryption
		public static byte[] Encrypt( byte[] bytes, string passPhrase )
		{
			// PBKDF2 with 1000 iterations; the first 16 derived bytes become the RC2 key and the
			// next 8 the IV. Decrypt must request the same sizes in the same order to get matching
			// values.
			var pdb = new System.Security.Cryptography.Rfc2898DeriveBytes( passPhrase, Salt, 1000 );
			var key = pdb.GetBytes( 16 );
			var IV = pdb.GetBytes( 8 );

			// encrypt the stream
			var rc2CSP = new RC2CryptoServiceProvider();
			rc2CSP.Key = key;
			rc2CSP.IV = IV;
			var mem = new MemoryStream();
			var cs = new CryptoStream( mem, rc2CSP.CreateEncryptor(), CryptoStreamMode.Write );
			cs.Write( bytes, 0, bytes.Length );
			// Closing the CryptoStream writes the final padded block into mem, so mem is read only
			// after Close.
			cs.Close();
			var encryptedData = mem.ToArray();

			return encryptedData;
		}


		public static byte[] Decrypt( byte[] bytes, string passPhrase )
		{
			var pdb = new System.Security.Cryptography.Rfc2898DeriveBytes( passPhrase, Salt, 1000 );
			var key = pdb.GetBytes( 16 );
			var IV = pdb.GetBytes( 8 );

			// decrypt the stream
			var rc2CSP = new RC2CryptoServiceProvider();
			rc2CSP.Key = key;
			rc2CSP.IV = IV;
			var mem = new MemoryStream();
			var cs = new CryptoStream( mem, rc2CSP.CreateDecryptor(), CryptoStreamMode.Write );
			cs.Write( bytes, 0, bytes.Length );
			// Close processes the last block and strips the padding. It may throw when the bytes
			// were not encrypted with this pass phrase, and GetData catches that.
			cs.Close();
			var decryptedData = mem.ToArray();

			return decryptedData;
		}
		#endregion
	}
}
