// Stand-in for the AdBuddiz ad plug-in: prints each ad that it is asked to show.
using System;

public class AdBuddizBinding {
	public static void showAd() { Console.WriteLine("adbuddiz: ad shown"); }
}
