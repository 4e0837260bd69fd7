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
public enum CustomizationType {
	Airfoil,
	Hood,
	Bodykit,
	Decal,
	Rim,
	Paint,
	Tire
}

[Serializable]
public enum AccelerationType {
	NoThrottleInTurns,
	FullThrottleAllTheTime,
	BrakingInTurns,
	Manual
}
