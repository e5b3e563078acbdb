/*
 * Overrides nothing, so prices and purchase calls follow base defaults.
 */
using UnityEngine;


public class PlatformGooglePlayBehavior : NorvitiaPlatformMonobehaviour
{	
	
}
