/*
 * Adds no members, so all purchase calls use base defaults.
 */
using UnityEngine;

public class PlatformAmazonBehavior : NorvitiaPlatformMonobehaviour
{	
}
