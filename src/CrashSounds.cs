/*
 * Picks a crash sound for a physic material: the first list entry whose material name is a prefix
 * of the given name wins, otherwise the default clip is used.
 */
using UnityEngine;
using System;

[Serializable]
public class CrashInfo {
	public PhysicMaterial physicMaterial;
	public AudioClip audioClip;
}

[Serializable]
public class CrashSounds : MonoBehaviour {
	
	public AudioClip defaultAudioClip;
	public CrashInfo[] crashInfo;
	
	public virtual
	AudioClip GetAudioClipForMaterial (PhysicMaterial material) {
		foreach (CrashInfo ci in crashInfo) {
			if (material.name.StartsWith(ci.physicMaterial.name)) {
				return ci.audioClip;
			}
		}
		
		return defaultAudioClip;
	}

}
