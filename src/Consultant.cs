/*
 * Stores which consultant avatar the player picked and returns the small or large sprite for it
 * from a ConsultantAvatars object found in the scene.
 */
using System;
using UnityEngine;

public class Consultant : MonoBehaviour, IProfileData
{
	public enum ConsultantType {
		Robot,
		Female,
		Male
	};
	
	public ConsultantType type;
	public ConsultantAvatars avatars;
	
	public string SaveDataKey {
		get {
			return "Consultant";
		}
	}
	
	private void Start() {
		// The avatars are found by scene object name, and registration happens in Start, not when
		// the object is constructed.
		avatars = GameObject.Find("Consultant Avatars").GetComponent<ConsultantAvatars>();
		ProfileManager.AddProfileData(this);
	}
	
	public void ResetProfileData() {
		type = ConsultantType.Male;
	}
	
	public object CollectSaveData() {
		return type;
	}
	
	public void ReadSaveData(object jsonObject) {
		// Expects the saved value as the enum member name string, for example "Female".
		type = (ConsultantType)Enum.Parse(typeof(ConsultantType), jsonObject as String);
	}
	
	public Sprite getImage() {
		if(type == ConsultantType.Robot) {
			return avatars.AndrogynousImage; 
		} else if (type == ConsultantType.Female) {
			return avatars.FemaleImage;
		} else {
			// Male is also the fallback for any value other than Robot and Female.
			return avatars.MaleImage;
		}
	}
	
	public Sprite getLargeImage() {
		if(type == ConsultantType.Robot) {
			return avatars.LargeAndrogynousImage; 
		} else if (type == ConsultantType.Female) {
			return avatars.LargeFemaleImage;
		} else {
			return avatars.LargeMaleImage;
		}
	}
}
