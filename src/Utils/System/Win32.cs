using System;
using System.IO;

namespace BackupAgent.Utils.System
{
	public sealed class Win32
	{
		#region Lifecycle

		private Win32()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Creates the folder and its missing parents; an empty folder is the current one
		/// </summary>
		public static bool ForceDirectories(string folder)
		{
			if (String.IsNullOrEmpty(folder))
				return true;

			Directory.CreateDirectory(folder);
			return Directory.Exists(folder);
		}

		/// <summary>
		/// The path of the file in the folder; a rooted file stays as it is
		/// </summary>
		public static string MapPath(string folder, string file)
		{
			return Path.Combine(folder, file);
		}

		public static string GetClientApplicationData()
		{
			return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
		}

		#endregion
	}
}
