/*
 * Bit flags that choose which members are reflected; Default covers fields of any visibility, and
 * All adds properties.
 */
namespace BackupAgent.Reflection
{
	using System;

	[Flags]
	public enum ReflectingMembers : short
	{
		Fields			=0x0001,
		Properties		=0x0002,

		Public			=0x0004,
		NonPublic		=0x0008,

		Default			=Fields|Public|NonPublic,
		All				=Fields|Properties|Public|NonPublic
	}
}
