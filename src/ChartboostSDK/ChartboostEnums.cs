using UnityEngine;

namespace ChartboostSDK {
///<summary>
/// Behavior for Status Bar appearance with Interstitials
///</summary>
public enum CBStatusBarBehavior
{
	Ignore = 0,
	RespectButtons = 1,
	Respect = 2
}

///<summary>
/// Level Type enum.
///</summary>
public enum CBLevelType
{
	/// <summary>
	/// Numbering starts at 1, so CURRENT_AREA is 2 and OTHER_NONSEQUENTIAL is 5.
	/// </summary>
	HIGHEST_LEVEL_REACHED = 1,
	CURRENT_AREA,
	CHARACTER_LEVEL,
	OTHER_SEQUENTIAL,
	OTHER_NONSEQUENTIAL
}

///<summary>
/// Click events related to CBError.
///</summary>
public enum CBClickError
{
	UriInvalid = 0,
	UriUnrecognized,
	AgeGateFailure,
	Internal
}


}
