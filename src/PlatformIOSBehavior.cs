/*
 * No overrides: every purchase member keeps the base class behavior.
 */
using UnityEngine;


public class PlatformIOSBehavior : NorvitiaPlatformMonobehaviour
{	
	
}
