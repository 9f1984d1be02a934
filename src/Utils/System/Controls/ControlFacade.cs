using System.Windows.Forms;

namespace BackupAgent.Utils.System.Controls
{
	public sealed class ControlFacade
	{
		#region Lifecycle

		private ControlFacade()
		{
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// The control of that name inside the container, nested controls included; null when there is none
		/// </summary>
		public static Control GetControl(Control container, string name)
		{
			Control[] controls = container.Controls.Find(name, true);
			return (controls.Length > 0) ? controls[0] : null;
		}

		#endregion
	}
}
