// Stand-in for the Giftiz rewards plug-in: keeps the button's state and prints a click on it.
using System;

public class GiftizBinding {
	public enum GiftizButtonState { Idle, Available, Unlocked, Inactive }

	public static GiftizButtonState giftizButtonState = GiftizButtonState.Available;

	public static void missionComplete() { giftizButtonState = GiftizButtonState.Unlocked; }

	public static void buttonClicked() { Console.WriteLine("giftiz: button clicked"); }
}
