/*
 * Serializable enums for the garage screen state and car category.
 */
using System;

[Serializable]
public enum GarageState {
	Menu,
	Customization,
	Inactive
}

[Serializable]
public enum CarType {
	Import,
	Muscle,
	Exotic,
	None
}
