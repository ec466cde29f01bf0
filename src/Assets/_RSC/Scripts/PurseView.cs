/*
 * Displays the purse's gold as a pile of coin images. Update redraws only when goldCoins changes.
 * lastAmount starts at int.MinValue, so the first frame always draws.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurseView : MonoBehaviour
{
	public Image[] sprites;

	GARROTIX.Purse purse;

	const int IdxPurse = 0;
	const int IdxStack = 1;
	const int IdxPair1 = 2;
	const int IdxPair2 = 3;
	const int IdxSingle = 4;

	int lastAmount = int.MinValue;

	void Awake ()
	{
		purse = Game.Get ().purse;
	}

	void Update ()
	{
		if (purse.goldCoins != lastAmount) {
			// Clean all images
			for (int i = 0; i < sprites.Length; i++) {
				sprites [i].enabled = false;
			}

			lastAmount = purse.goldCoins;

			// Above 20 coins every image is shown. For 20 or fewer, the amount is broken into a
			// purse (10), a stack (5), two pairs and a single.
			if (lastAmount > 20) {
				for (int i = 0; i < sprites.Length; i++) {
					sprites [i].enabled = true;
				}
				return;
			}

			int remaining = lastAmount;

			// With at most 20 coins, this loop subtracts 10 at most once. For example, 18 gives
			// purse and remainder 8, which gives stack, pair1 and single. Zero or a negative
			// amount leaves every image hidden.
			if (remaining > 10) {
				while (remaining > 10)
					remaining -= 10;
				sprites [IdxPurse].enabled = true;
			}

			if (remaining >= 5) {
				remaining -= 5;
				sprites [IdxStack].enabled = true;
			}

			if (remaining >= 2) {
				remaining -= 2;
				sprites [IdxPair1].enabled = true;
			}

			if (remaining >= 2) {
				remaining -= 2;
				sprites [IdxPair2].enabled = true;
			}

			if (remaining >= 1) {
				remaining -= 1;
				sprites [IdxSingle].enabled = true;
			}
		}
	}
}
