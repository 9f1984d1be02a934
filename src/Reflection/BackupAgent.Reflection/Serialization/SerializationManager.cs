using BackupAgent.Reflection.Serialization.Specific;

namespace BackupAgent.Reflection.Serialization
{
	/// <summary>
	/// This class determines the serializer and deserializer sutable to the target 
	/// object and serializes or deserializes the object
	/// </summary>
	public class SerializationManager
	{
		/// <summary>
		/// Initializes a new instance of the SerializationManager class.
		/// </summary>
		private SerializationManager()
		{
		}

		/// <summary>
		/// Reads a serialized object (retreaves its properties values)
		/// </summary>
		/// <param name="obj">The object to read its serialized properties values</param>
		public static void ReadObject(object obj)
		{
			System.Diagnostics.Trace.Assert(obj != null);

			// Any placement other than Registry or XmlFile falls through, and nothing is read or
			// thrown.
			switch (ClassStorageAttribute.GetObjectStoragePlacement(obj))
			{
				case StoragePlacement.Registry:
					RegistrySerializer.ReadObject(obj);
					return;
				case StoragePlacement.XmlFile:
					XmlSerializer.ReadObject(obj);
					return;
			}
		}

		/// <summary>
		/// Writes a serialized object (save its properties values)
		/// </summary>
		/// <param name="obj">The object to save its serialized properties values</param>
		public static void WriteObject(object obj)
		{
			System.Diagnostics.Trace.Assert(obj != null);

			// Same rule as ReadObject: other placements write nothing.
			switch (ClassStorageAttribute.GetObjectStoragePlacement(obj))
			{
				case StoragePlacement.Registry:
					RegistrySerializer.WriteObject(obj);
					return;
				case StoragePlacement.XmlFile:
					XmlSerializer.WriteObject(obj);
					return;
			}
		}
	}
}
