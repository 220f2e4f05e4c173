using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

[Serializable]
public class MerchType
{
	public string id;
	public string name;
	public float unitCost;
	public int unitSize;
	public int heldQuantity;
    public float defaultMarkupPercent;
    public int totalSales = 0;

    private float playerSetCost;
	private float percentMarkup;
    public float utility = 1.0f;
	
	public static MerchType FromId(string id)
	{
		return Player.Instance.merch.AvailableMerch.Find(x => x.id == id);
	}
	
	public float PlayerSetCost
	{
		get { return playerSetCost; }
		set {
			playerSetCost = value;
			// PlayerSetCost and PercentMarkup are kept in sync. Example: unitCost 100, unitSize
			// 10, price 15 gives a 50% markup.
			percentMarkup = (playerSetCost / (unitCost/unitSize) - 1f) * 100f;
			ProfileManager.Save();
		}
	}
	
	public float PercentMarkup
	{
		get { return percentMarkup; }
		set {
			percentMarkup = value;
			playerSetCost = ((percentMarkup/100f) + 1f) * unitCost / unitSize;
			ProfileManager.Save();
		}
	}
	
	public float CustomerEffectiveCost {
        get {
            // The markup is penalised more than linearly. Example: a 50% markup gives a factor of
            // 1.5^1.5, about 1.84.
            float markFactor = Mathf.Pow(1.0f + PercentMarkup / 100.0f, 1.5f);
            return PlayerSetCost * markFactor / utility;
        }
    }
	
	public float PerItemCost
	{
		get { return unitCost / unitSize; }
	}
	
	public MerchType ShallowCopy()
	{
		return base.MemberwiseClone() as MerchType;
	}
	
	public object ToJson()
	{
		// Only quantity, markup and sales are saved; cost figures come from the defaults.
		return new object[] {heldQuantity, PercentMarkup, totalSales};
	}
	
	public void FromJson(object jsonObject)
	{
		IList values = jsonObject as IList;
		heldQuantity = Json.Int32(values[0]);
		PercentMarkup = Json.Single(values[1]);
        // Older saves with two entries start totalSales at 0.
        totalSales = (values.Count > 2) ? Json.Int32(values[2]) : 0;
	}
	
	public void AddUnits(int units)
	{
		heldQuantity += units;
		ProfileManager.Save();
	}
	
	public float DiscountForOrderSize(int units)
	{
		//small discounts give initial incentive without spending too much
		//only 1% jump in margin above 10x as expensive is "meant to" motivate spending another order, assuming that you hit the cap 
		//at that order size and buy more products, rather than pursuing minimum cost
		return Mathf.Min(0.30f, units / 40 * 0.01f);
	}
	
	public float UnitCostForOrderSize(int units)
	{
		return unitCost * (1.0f - DiscountForOrderSize(units));
	}
	
	public bool TryPurchaseUnits(int units)
	{
		// The discounted cost is charged per unit. Units are added only after payment succeeds.
		float orderCost = units * UnitCostForOrderSize(units);
		bool success = Player.Instance.bank.TryAdjustBalance(-orderCost, BalanceChange.ChangeCause.MerchPurchase);
		if (success) {
			AddUnits(units);
		}
		else {
			Bank.ShowInsufficientFundsMessage(orderCost);
		}
		
		return success;
	}
	
	public float RevenuePerItemAfterRake(float rakeRate)
	{
		return PlayerSetCost - CalcRake(rakeRate);
	}
	
	public float CalcRake(float rakeRate)
	{
		// The rake applies only to the markup portion of the price, not to the base item cost.
		return PerItemCost * PercentMarkup/100 * rakeRate;
	}
	
	//attempt to sell as many of the specified units as possible
	//or if asManyAsPossible is false, sell exactly the specified amount but fail if that can't be done
	public bool TrySell(int quantity, bool asManyAsPossible, float rake)
	{
        if (quantity > heldQuantity)
        {
            if (asManyAsPossible)
            {
                quantity = heldQuantity;
            }
            else
            {
                Debug.Log("Tried to oversell merch " + id);
                return false;
            }
        }
		
		// Stock changes only if the bank accepts the credit.
		bool success = Player.Instance.bank.TryAdjustBalance(quantity * RevenuePerItemAfterRake(rake), BalanceChange.ChangeCause.MerchSales);
		if (success)
		{
			heldQuantity -= quantity;
            totalSales += quantity;
			ProfileManager.Save();
		}

		return success;
	}
}
