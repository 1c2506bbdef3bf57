/*
 * Combinable bit flags for access and static modifiers; for example, Protected|Internal gives 6.
 */
using System;

namespace ZalriLio.ExceptionHunter.Logic
{
	[FlagsAttribute]
	public enum AccessFlags
	{
		None=0,
		Public=1,
		Protected=2,
		Internal=4,
		Private=8,
		Static=16
	}
}
