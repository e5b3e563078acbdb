/*
 * Declares nothing of its own; purchase members behave as the base does.
 */
using UnityEngine;

public class PlatformDesktopBehavior : NorvitiaPlatformMonobehaviour
{	
}
