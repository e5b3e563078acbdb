/*
 * An empty subclass that inherits every NorvitiaPlatformMonobehaviour default unchanged.
 */
using UnityEngine;
public class PlatformBlackberryBehavior : NorvitiaPlatformMonobehaviour
{	
}
