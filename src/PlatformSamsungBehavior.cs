/*
 * Declares no members and relies entirely on NorvitiaPlatformMonobehaviour defaults.
 */
using UnityEngine;

public class PlatformSamsungBehavior : NorvitiaPlatformMonobehaviour
{	
}
