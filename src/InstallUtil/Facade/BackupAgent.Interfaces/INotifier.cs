/*
 * Declares a notifier role that extends ISubject without adding members.
 */
namespace BackupAgent.Interfaces
{
	public interface INotifier : ISubject
	{
	}
}
