/*
 * Adds nothing, so all virtual purchase members stay empty defaults.
 */
using UnityEngine;

public class PlatformNookBehavior : NorvitiaPlatformMonobehaviour
{	
}
