/*
 * Base behaviour adding overridable pause hooks and a trans property that caches transform on
 * first read.
 */
using UnityEngine;

public class NorvitiaMonoBehaviour : MonoBehaviour 
{	
	public virtual void OnGamePaused() {}
	public virtual void OnGameUnpaused() {}	
	
	public Transform trans
	{
		get
		{
			if (_trans == null) return _trans = base.transform;
			else return _trans;
		}
		set { _trans = value; }
	}
	
	private Transform _trans;	
}
