/*
 * Maps configured provider names to adapters. Unknown names return null, which AdManager logs and
 * leaves out of its per-type lists.
 */
using UnityEngine;

public class AdSystemFactory  {

	public IAdSystem Make(string adSystemType) {

		switch (adSystemType) {
			case "Chartboost":
				return new AdSystemChartboost();
			case "AdMob":
				return new AdSystemAdMob();
			default:
				return null;
		}
	}
}
