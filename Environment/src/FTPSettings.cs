/*
 * Holds the FTP server, user name and password, and controls how they are binary-serialized.
 * GetObjectData turns each string into ASCII bytes, encrypts it with DES under a fixed key and IV,
 * and stores it under its own entry name. The protected constructor reads the same three entries
 * in the same order and decrypts them. Both sides must keep the same key, IV, entry names and
 * encoding, or stored data will fail to read or decode wrongly.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization;

namespace Environment
{
	/// <summary>
	/// Used as the FTP settings for the game
	/// </summary>
	[Serializable]
	public class FTPSettings  : ISerializable
	{
		// the remote server
		private string _server = "";
		// the username to login to the ftp server
		private string _userName = "";
		// the password for the user
		private string _password = "";

		/// <summary>
		/// Leaves all three values as empty strings, which still serialize as one padded cipher
		/// block each.
		/// </summary>
		public FTPSettings()
		{

		}
		// used for serializing
		protected FTPSettings( SerializationInfo info, StreamingContext context )
		{
			
			DES des = new DESCryptoServiceProvider();
			byte[] key = {100,218,20,253,118,8,241,75};
			byte[] iv ={123,59,12,29,170,216,33,203};
			
			des.Key =key;
			des.IV = iv;
			
			ICryptoTransform ct = des.CreateDecryptor();

			// A missing entry makes GetValue throw, and damaged bytes make TransformFinalBlock
			// throw, so one bad stored value aborts the whole deserialization.
			byte[] enc = (byte[])info.GetValue("p9",typeof(byte[]));
			enc = ct.TransformFinalBlock(enc,0,enc.Length);
			_server = Encoding.ASCII.GetString(enc);

			enc = (byte[])info.GetValue("p4",typeof(byte[]));
			enc =  ct.TransformFinalBlock(enc,0,enc.Length);
			_userName= Encoding.ASCII.GetString(enc);


			enc = (byte[])info.GetValue("p33",typeof(byte[]));
			enc =  ct.TransformFinalBlock(enc,0,enc.Length);
			_password= Encoding.ASCII.GetString(enc);


		}

		// used for serializing
		public virtual void GetObjectData( SerializationInfo info, StreamingContext context )
		{

			
			DES des = new DESCryptoServiceProvider();
			byte[] key = {100,218,20,253,118,8,241,75};
			byte[] iv ={123,59,12,29,170,216,33,203};
			des.Key =key;
			des.IV = iv;
			
			ICryptoTransform ct = des.CreateEncryptor();
			byte[] msg;
			byte[] enc;
			// ASCII encoding replaces any non-ASCII character with a question mark, so such
			// characters do not survive a round trip.
			msg = Encoding.ASCII.GetBytes(_server);
			enc = ct.TransformFinalBlock(msg,0,msg.Length);
			info.AddValue("p9",enc);

			msg = Encoding.ASCII.GetBytes(_userName);
			enc = ct.TransformFinalBlock(msg,0,msg.Length);
			info.AddValue("p4",enc);
			
			msg = Encoding.ASCII.GetBytes(_password);
			enc = ct.TransformFinalBlock(msg,0,msg.Length);
			info.AddValue("p33",enc);


		}


		/// <summary>
		/// The meta server to use
		/// </summary>
		public string Server
		{
			get{return _server;}
			set{_server=value;}

		}
		/// <summary>
		/// The username to use
		/// </summary>
		public string UserName
		{
			get{return _userName;}
			set{_userName = value;}
		}

		/// <summary>
		/// The password for the user
		/// </summary>
		public string Password
		{
			get{return _password;}
			set{_password = value;}
		}

	}
}
