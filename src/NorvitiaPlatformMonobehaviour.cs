/*
 * Base for per-platform in-app purchase handling: every virtual member is an empty default, except
 * the two price members, which return a fixed price string.
 */
using UnityEngine;

public class NorvitiaPlatformMonobehaviour : NorvitiaMonoBehaviour
{
	public enum PurchaseState
	{
		Purchasing,
		Restoring,
		Idle,
		RetrieveProducts
	}
	
	/// <summary>
	/// Starts Idle; nothing in this class changes it.
	/// </summary>
	public PurchaseState state = PurchaseState.Idle;

	public virtual string DefaultPrice
	{
		get
		{
			return "$2.95";
		}
	}

	public virtual void StartIAPurchase(string id)
	{
		
	}

	public virtual void RestorePurchases()
	{
		
	}

	protected virtual void FinishPurchase()
	{

	}

    public virtual string GetProductPrice(string prodID)
    {
	  	return DefaultPrice; 
    }
	
	protected virtual void PurchaseSuccessful(bool restoring)
	{
	}
	
	public virtual void EnableIAPEvents()
	{
		
	}
	
	public virtual void DisableIAPEvents()
	{
		
	}
}
