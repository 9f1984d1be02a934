/*
 * Empty interface; INotifier extends it and Subject implements it through INotifier.
 */
namespace BackupAgent.Interfaces
{
	public interface ISubject
	{
	}
}
