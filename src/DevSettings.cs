/*
 * Declares two serializable enums: a set of development categories and the acceleration modes.
 */
using System;
	
[Serializable]
public enum Dev {
	None,
	Events,
	Combat,
	Abilities,
	Effects,
	Input,
	Ai,
	Ui,
	Picking,
	Xml,
	Fx,
}

[Serializable]
public enum AccelerationType {
	NoThrottleInTurns,
	FullThrottleAllTheTime,
	BrakingInTurns,
	Manual
}
