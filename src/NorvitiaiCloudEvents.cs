/*
 * Handles cloud key-value store callbacks: a store change in the main scene shows a localized
 * synced popup, unless the savegame's firstCloudSync flag is set, in which case only the flag is
 * cleared so the next change shows the popup; the other two callbacks only log.
 */
using System.Collections.Generic;
using UnityEngine;
using Norvitia;

public class NorvitiaiCloudEvents : MonoBehaviour {
	private void keyValueStoreDidChangeEvent (List<object> keys ) {
		if (Application.loadedLevelName == Globals.SCENE_MAIN && Globals.adminBehavior != null) {
			if (Globals.savegame != null && Globals.savegame.firstCloudSync) {
				Globals.savegame.firstCloudSync = false;
			} else if (Globals.popupMessageBehavior != null) {
				Globals.popupMessageBehavior.Show(Globals.textManager.GetText("CLOUD SYNCED", string.Empty), string.Empty, false, false);
			}
		}
	}
	
	private void ubiquityIdentityDidChangeEvent() {
		Debug.Log("ubiquityIdentityDidChangeEvent");
	}
	
	private void entitlementsMissingEvent() {
		Debug.Log("entitlementsMissingEvent");	
	}
	
}
