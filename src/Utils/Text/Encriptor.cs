using System;
using System.Text;

namespace BackupAgent.Utils.Text
{
	public sealed class Encriptor
	{
		#region Lifecycle

		private Encriptor()
		{
		}

		#endregion

		#region Private Methods

		private static byte[] XOR(byte[] data, string key)
		{
			byte[] keyData = Encoding.UTF8.GetBytes(key);
			for (int i = 0; i < data.Length; i++)
				data[i] ^= keyData[i % keyData.Length];

			return data;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// XOR the value with the key; the result is Base64 text so that it can be stored as a plain string
		/// </summary>
		public static string XOREncript(string value, string key)
		{
			return Convert.ToBase64String(XOR(Encoding.UTF8.GetBytes(value), key));
		}

		/// <summary>
		/// Gives back the value that XOREncript encripted with the same key
		/// </summary>
		public static string XORDecript(string value, string key)
		{
			return Encoding.UTF8.GetString(XOR(Convert.FromBase64String(value), key));
		}

		#endregion
	}
}
