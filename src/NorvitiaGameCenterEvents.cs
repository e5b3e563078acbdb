/*
 * Component with only an empty constructor; attaching it adds no behavior.
 */
using UnityEngine;

public class NorvitiaGameCenterEvents : MonoBehaviour {
	public NorvitiaGameCenterEvents () {
	}
}
