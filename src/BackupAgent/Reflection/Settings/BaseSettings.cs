/*
 * Base class for settings objects. It holds a notifier created from the derived class's name. Save
 * and Load run SerializationManager while locking the instance, then call the overridable OnSave
 * or OnLoad hook.
 */
using System;

using BackupAgent.Interfaces;

using BackupAgent.Reflection.Serialization;

namespace BackupAgent.Reflection.Settings
{
	[Serializable]
	public abstract class BaseSettings
	{
		/// <summary>
		/// Kept out of both binary serialization and member storage, so the notifier is never
		/// persisted.
		/// </summary>
		[NonSerialized]
		[MemberStorage(false)]
		protected INotifier subject;

		[MemberStorage(false)]
		public ISubject Subject
		{
			get
			{
				return this.subject;
			}
		}

		#region Lifecycle

		protected BaseSettings(string derivedClassName)
		{
			subject = new Subject(derivedClassName);
		}

		#endregion

		#region Public Methods

		protected virtual void Save()
		{
			// Locking on the instance serializes saves and loads on the same object; OnSave runs
			// only after a write that did not throw.
			lock (this)
			{
				SerializationManager.WriteObject(this);
				OnSave();
			}
		}

		protected virtual void Load()
		{
			lock (this)
			{
				SerializationManager.ReadObject(this);
				OnLoad();
			}
		}

		protected virtual void OnSave()
		{
		}

		protected virtual void OnLoad()
		{
		}

		#endregion
	}
}
