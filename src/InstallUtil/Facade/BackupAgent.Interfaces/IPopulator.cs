/*
 * Contract for pushing a value into a Windows Forms control and reading it back as a given type.
 */
using System;

using System.Windows.Forms;

namespace BackupAgent.Reflection.Convertion
{
	public interface	IPopulator
	{
		void Populate(Control control, object value);
		object Retreave(Control control, System.Type type);
	}
}
