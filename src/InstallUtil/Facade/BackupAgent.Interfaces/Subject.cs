/*
 * Implements INotifier with a name that only the constructor sets.
 */
namespace BackupAgent.Interfaces
{
	public class Subject : INotifier
	{
		#region Implementation

		private readonly string name;

		#endregion

		#region Lifecycle

		public Subject(string name)
		{
			this.name = name;
		}

		#endregion
	}
}
