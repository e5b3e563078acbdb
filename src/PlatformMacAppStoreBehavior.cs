/*
 * Empty subclass; price lookups return the base default price string.
 */
using UnityEngine;

public class PlatformMacAppStoreBehavior : NorvitiaPlatformMonobehaviour
{	
}
