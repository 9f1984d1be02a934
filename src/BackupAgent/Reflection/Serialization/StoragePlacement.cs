/*
 * Chooses the storage backend, registry or XML file; Default equals Registry.
 */
namespace BackupAgent.Reflection.Serialization
{
	public enum StoragePlacement
	{
		Registry=0,
		XmlFile=1,

		Default	=Registry
	}
}
