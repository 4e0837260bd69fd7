	/*
	 * Tracks which option of one customization type is active on a named car, finds the options
	 * under that car's object, and applies the choice to mesh renderers. SelectionBase shows one
	 * MeshRenderer child at a time, TextureSelection sets the chosen texture on every renderer
	 * under a container, and PaintSelections sets the chosen material color. Each Populate gathers
	 * its items, calls Load, then calls UpdateSelected(activeSelection), which applies the choice
	 * and calls Save. When usePrefs is set, the choice is kept in PlayerPrefs under carName, "_"
	 * and the type name, stored as the item's name or the color's text.
	 */
	using UnityEngine;
	using UnityScript.Lang;

	public enum CustomizationType {
		AIRFOIL,
		HOOD,
		BODYKIT,
		DECAL,
		RIM,
		PAINT,
		TIRE,
	};

	[System.Serializable]
	public class SelectionBase {
		
		/// <summary>
		/// Indexed by the CustomizationType value cast to int, so the order must match the enum;
		/// the names form both the scene path and the prefs key.
		/// </summary>
		public static string[] customizationTypeNames = 
			new string[] {"Airfoil", "Hood", "Bodykit", "Decal", "Rim", "Paint", "Tire"};

		public string carName;
		public CustomizationType customizationType;
		public Array customizationItems;
		/// <summary>
		/// Index into whatever Num counts: renderers here, textures or colors in subclasses.
		/// </summary>
		public int activeSelection;
		public bool usePrefs;

		/// <summary>
		/// Populate runs from here, before any derived constructor body; a derived class whose
		/// Populate needs its own fields calls it again once they are set.
		/// </summary>
		public SelectionBase (string carName_, int customizationType_, bool usePrefs_) {
			carName = carName_;
			// The int is cast without a check; Populate indexes customizationTypeNames with it, so
			// only 0 to 6 are usable.
			customizationType = (CustomizationType)customizationType_;
			usePrefs = usePrefs_;
			
			Populate();
		}

		public virtual int Num() {
			return customizationItems.length;
		}

		public virtual void Populate() {
			if(carName.Length == 0) {
				Debug.Log("Populate called with no car name set!");
				return;
			}

			customizationItems = new Array();
			
			// For carName "Car1" and HOOD this finds "Car1/Customizations/Hood"; if no object has
			// that path, Find returns null and the next call throws.
			GameObject go = GameObject.Find(carName+"/Customizations/"+customizationTypeNames[(int)customizationType]);
			// includeInactive is true so renderers belonging to hidden, unselected items are still
			// collected.
			Component[] mrList = go.GetComponentsInChildren(typeof(MeshRenderer), true);
			foreach(MeshRenderer mr in mrList) {
				customizationItems.Add(mr);
			}
			
			// Load may move activeSelection to the saved item; UpdateSelected(int) then applies
			// that index and writes it back through Save.
			Load();
			
			UpdateSelected(activeSelection);
		}
		
		public virtual string GetSelectedItemName() {
			string itemName = null;

			// Returns null when nothing valid is selected, and Save then stores that null.
			if(activeSelection >= 0 && activeSelection < Num()) {
				MeshRenderer mr = (MeshRenderer)customizationItems[activeSelection];
				itemName = mr.name;
			}
			
			return itemName;
		}

		/// <summary>
		/// An out-of-range index only logs and leaves everything as it was. Otherwise, with three
		/// items and newSelected 1, the renderers end disabled, enabled, disabled, and the choice
		/// is saved.
		/// </summary>
		public virtual void UpdateSelected(int newSelected) {
			if(newSelected < 0 || newSelected >= Num()) {
				Debug.Log("UpdateSelected - Requested item ("+newSelected+") out of range.  Num = "+Num());
				return;
			}
					
			activeSelection = newSelected;

			int i = 0;
			foreach(MeshRenderer mr in customizationItems) {
				mr.enabled = (i == activeSelection);
				++i;
			}
			
			Save();
		}

		/// <summary>
		/// Matches by renderer name and does not Save. Every renderer whose name matches is
		/// enabled, and activeSelection ends on the last match.
		/// </summary>
		public virtual void UpdateSelected(string selectedName) {
			int i = 0;
			activeSelection = -1;
			foreach(MeshRenderer mr in customizationItems) {
				mr.enabled = false;
				if(mr.name == selectedName) {
					activeSelection = i;
					mr.enabled = true;
				}
				++i;
			}
			
			// When no name matched, for example the empty string Load gets for a missing key, the
			// first item is shown.
			if(activeSelection == -1) {
				activeSelection = 0;
				(customizationItems[0] as MeshRenderer).enabled = true;
			}
		}
		
		public virtual void Save() {
			if(usePrefs) {
				// For carName "Car1" and HOOD the key is "Car1_Hood".
				string key = carName+"_"+customizationTypeNames[(int)customizationType];
				string value = GetSelectedItemName();
				PlayerPrefs.SetString(key, value);	
			}
		}
		
		public virtual void Load() {
			if(usePrefs) {
				string key = carName+"_"+customizationTypeNames[(int)customizationType];
				// PlayerPrefs.GetString returns an empty string when the key is missing.
				string value = PlayerPrefs.GetString(key);

				UpdateSelected(value);	
			}			
		}
	} // SelectionBase
	
	
	[System.Serializable]
	public class AirfoilSelections : SelectionBase {
		public AirfoilSelections (string carName_, bool usePrefs_)
			: base(carName_, (int)CustomizationType.AIRFOIL, usePrefs_) {
		}
	} // AirfoilSelections

	[System.Serializable]
	public class HoodSelections : SelectionBase {
		public HoodSelections (string carName_, bool usePrefs_)
			: base(carName_, (int)CustomizationType.HOOD, usePrefs_) {
		}
	} // HoodSelections

	[System.Serializable]
	public class BodykitSelections : SelectionBase {
		public BodykitSelections (string carName_, bool usePrefs_)
			: base(carName_, (int)CustomizationType.BODYKIT, usePrefs_) {
		}
	} // BodykitSelections

	[System.Serializable]
	public class TextureSelection : SelectionBase {
		/// <summary>
		/// The list the selection indexes; customizationItems here are the renderers that all
		/// receive the chosen texture.
		/// </summary>
		public Array textures;
		public string texturePropertyName;
		public string meshContainerName;
		
		public TextureSelection (string carName_, int customizationType_, bool usePrefs_, string texturePropertyName_, string meshContainerName_)
			: base(carName_, customizationType_, usePrefs_) {
			texturePropertyName = texturePropertyName_;
			meshContainerName = meshContainerName_;
			// Runs Populate again now that texturePropertyName and meshContainerName are set.
			Populate();
		}

		/// <summary>
		/// Subclasses return their list from CustomizationData; Populate iterates the result, so
		/// each subclass must override this.
		/// </summary>
		public virtual Texture2D[] CustomizationDataItems(CustomizationData customizationData) {
			Debug.Log("CustomizationDataItems() must be overridden in child classes!");
			return null;
		}
		
		/// <summary>
		/// Counts textures, not renderers, so activeSelection indexes textures.
		/// </summary>
		public override int Num() {
			return textures.length;
		}
		
		public override void Populate() {
			// The base constructor's call comes before the container name is set.
			if(meshContainerName == null)
				return;
			if(carName.Length == 0) {
				Debug.Log("Populate called with no car name set!");
				return;
			}
			
			textures = new Array();
			customizationItems = new Array();
			// With meshContainerName "Wheels" and carName "Car1" this searches under
			// "Car1/Wheels".
			GameObject go = GameObject.Find(carName+"/"+meshContainerName);
			Component[] mrList = go.GetComponentsInChildren(typeof(MeshRenderer), true);
			foreach(MeshRenderer mr in mrList) {
				customizationItems.Add(mr);
			}
			
			// The texture list comes from the CustomizationData component on the car's
			// Customizations object.
			GameObject cdgo = GameObject.Find(carName+"/Customizations");
			CustomizationData customizationData = (CustomizationData)cdgo.GetComponent(typeof(CustomizationData));

			foreach(Texture2D tex in CustomizationDataItems(customizationData)) {
				textures.Add(tex);
			}		

			Load();
						
			UpdateSelected(activeSelection);
		}
		
		public override string GetSelectedItemName() {
			string itemName = null;

			if(activeSelection >= 0 && activeSelection < Num()) {
				Texture2D tex = (Texture2D)textures[activeSelection];
				itemName = tex.name;
			}
			
			return itemName;
		}

		public override void UpdateSelected(int newSelected) {
			if(newSelected < 0 || newSelected >= Num()) {
				Debug.Log("UpdateSelected - Requested item ("+newSelected+") out of range.  Num = "+Num());
				return;
			}
					
			activeSelection = newSelected;
			
			foreach(MeshRenderer mr in customizationItems) {
				// Setting the texture through renderer.material affects that renderer's own
				// material instance, so every collected renderer is set one by one.
				mr.renderer.material.SetTexture(texturePropertyName, (Texture2D)textures[activeSelection]);
			}
			
			Save();
		}
		
		/// <summary>
		/// The first texture whose name matches wins; with no match index 0 is used. Like the base
		/// version, this does not Save.
		/// </summary>
		public override void UpdateSelected(string selectedName) {
			int i = 0;
			activeSelection = 0;
			foreach(Texture2D tex in textures) {
				if(tex.name == selectedName) {
					activeSelection = i;
					break;					
				}
				++i;
			}
			
			foreach(MeshRenderer mr in customizationItems) {
				mr.renderer.material.SetTexture(texturePropertyName, (Texture2D)textures[activeSelection]);
			}
		}

	} // TextureSelection
	
	
	[System.Serializable]
	public class DecalSelections : TextureSelection {
		public DecalSelections (string carName_, bool usePrefs_)
			: base(carName_, (int)CustomizationType.DECAL, usePrefs_, "_DecalTex", "Customizations") {
		}

		public override Texture2D[] CustomizationDataItems(CustomizationData customizationData) {
			return customizationData.decalTextures;
		}
	} // DecalSelections
	
	
	[System.Serializable]
	public class RimSelections : TextureSelection {
		public new Array textures;
	
		public RimSelections (string carName_, bool usePrefs_)
			: base(carName_, (int)CustomizationType.RIM, usePrefs_, "_MainTex", "Wheels") {
		}
		
		public override Texture2D[] CustomizationDataItems(CustomizationData customizationData) {
			return customizationData.rimTextures;
		}
	} // RimSelections

	
	[System.Serializable]
	public class PaintSelections : SelectionBase {
		public Array paintColors;
	
		/// <summary>
		/// The base constructor's Populate call runs this override in full, because it needs no
		/// field set by this constructor.
		/// </summary>
		public PaintSelections (string carName_, bool usePrefs_)
			: base(carName_, (int)CustomizationType.PAINT, usePrefs_) {
		}

		public override int Num() {
			return paintColors.length;
		}
		public override void Populate() {
			if(carName.Length == 0) {
				Debug.Log("Populate called with no car name set!");
				return;
			}
						
			paintColors = new Array();
			customizationItems = new Array();
			
			GameObject cdgo = GameObject.Find(carName+"/Customizations");
			// Every MeshRenderer under Customizations, inactive ones included, gets the chosen
			// color.
			Component[] mrList = cdgo.GetComponentsInChildren(typeof(MeshRenderer), true);
			foreach(MeshRenderer mr in mrList) {
				customizationItems.Add(mr);
			}
			CustomizationData customizationData = (CustomizationData)cdgo.GetComponent(typeof(CustomizationData));
			
			foreach(Color color in customizationData.paintColors) {
				paintColors.Add(color);
			}		

			Load();
						
			UpdateSelected(activeSelection);
		}
	
		public override string GetSelectedItemName() {
			string itemName = null;

			if(activeSelection >= 0 && activeSelection < Num())
				itemName = ((Color)paintColors[activeSelection]).ToString();
			
			return itemName;
		}
		
		public override void UpdateSelected(int newSelected) {
			if(newSelected < 0 || newSelected >= Num()) {
				Debug.Log("UpdateSelected - Requested item ("+newSelected+") out of range.  Num = "+Num());
				return;
			}
					
			activeSelection = newSelected;
			
			foreach(MeshRenderer mr in customizationItems) {
				mr.renderer.material.color = (Color)paintColors[activeSelection];
			}
			
			Save();
		}
		
		/// <summary>
		/// Compares colors by their text; the first match wins, so of two equal colors the earlier
		/// one is chosen, and with no match index 0 is used.
		/// </summary>
		public override void UpdateSelected(string selectedName) {
			int i = 0;
			activeSelection = 0;
			foreach(Color color in paintColors) {
				if(color.ToString() == selectedName) {
					activeSelection = i;
					break;					
				}
				++i;
			}
			
			foreach(MeshRenderer mr in customizationItems) {
				mr.renderer.material.color = (Color)paintColors[activeSelection];
			}
		}
		
	} // PaintSelections	
