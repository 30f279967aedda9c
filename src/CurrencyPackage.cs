/*
 * Bundles infamy, cash and a list of items, with operators that add two bundles or scale one.
 */
using System.Collections.Generic;
using System;

[Serializable]
public class CurrencyPackage
{
	public int infamy = 0;
	public int cash = 0;
	public List<ItemInstance> items = new List<ItemInstance>();

	public static CurrencyPackage operator +(CurrencyPackage a, CurrencyPackage b)
	{
		// A null side returns the other operand itself, not a copy, and two nulls give null.
		if (a == null)
			return b;
		if (b == null)
			return a;
		CurrencyPackage combinedPackage = new CurrencyPackage();
		combinedPackage.infamy = a.infamy + b.infamy;
		combinedPackage.cash = a.cash + b.cash;
		combinedPackage.items.AddRange(a.items);
		combinedPackage.items.AddRange(b.items);
		return combinedPackage;
	}

	public static CurrencyPackage operator *(CurrencyPackage a, int multiplier)
	{
		CurrencyPackage newPackage = new CurrencyPackage();
		newPackage.infamy = a.infamy * multiplier;
		newPackage.cash = a.cash * multiplier;
		// Items are carried over once, not multiplied: cash 10 times 3 gives 30 with the same item
		// list.
		newPackage.items.AddRange(a.items);
		return newPackage;
	}
}
