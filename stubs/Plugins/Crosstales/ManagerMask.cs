// Replaces the store asset "Bad Word Filter" (crosstales): Crosstales.BWF.Model.ManagerMask, which filters a check runs.
using System;

namespace Crosstales.BWF.Model
{
	[Flags]
	public enum ManagerMask
	{
		None = 0,
		All = 1,
		BadWord = 2
	}
}
