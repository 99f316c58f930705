/*
 * Holds the shop's sounds for buying, the coin count loop and its ending, equipping power-ups,
 * navigation, buy confirmation, tabs, buttons and reward popups.
 */
using UnityEngine;

public class ShopAudioManager: EspecificAudioManager {

	public volAudio buyElement;
	public volAudio coinsLoopEnd;
	public volAudio coinsLoop;

	public volAudio equipPowerUp;

	public volAudio shopArrows;
	public volAudio cancelBuy;
	public volAudio confirmBuy;
	public volAudio tabs;
	public volAudio button;
	public volAudio lockedButton;

	public volAudio popupReward;
}
