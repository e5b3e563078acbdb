/*
 * Empty subclass whose purchase and price members are inherited unchanged.
 */
using UnityEngine;

public class PlatformWindowsPhoneBehavior : NorvitiaPlatformMonobehaviour
{	
}
