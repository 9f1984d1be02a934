using System;

namespace BackupAgent.Reflection.Serialization
{
	/// <summary>
    /// Any key reference used during serialization
	/// </summary>
	public class SerializationKeyContainer : IDisposable
	{
		/// <summary>
		/// Hidden so every subclass has to supply a key value.
		/// </summary>
		private SerializationKeyContainer ()
		{
		}
		
		/// <summary>
        /// The value of the the key
		/// </summary>
		protected readonly object keyValue;

		/// <summary>
		/// Initializes a new instance of the SerializationKeyContainer class.
		/// </summary>
		/// <param name="keyValue"></param>
		protected SerializationKeyContainer(object keyValue)
		{
			this.keyValue = keyValue;
		}

		/// <summary>
		/// Implements the Disponse pattern
		/// </summary>
		public virtual void Dispose()
		{
			// Only the wrapped value is disposed. Each call to Dispose reaches it again.
			if(keyValue is IDisposable)
			{
				(keyValue as IDisposable).Dispose();
			}
		}
	}
}
