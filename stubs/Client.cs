// Stand-in for the Google Universal Analytics plug-in's Client: builds each Measurement Protocol hit and, as no analytics server can be reached here, prints it.
using System;

namespace com.tinylabproductions.google_universal_analytics;

public class Client {
	private readonly string common;

	public Client(string trackingId, string clientId, string appName, string appVersion) {
		common = "v=1&tid=" + Uri.EscapeDataString(trackingId) + "&cid=" + Uri.EscapeDataString(clientId) +
			"&an=" + Uri.EscapeDataString(appName) + "&av=" + Uri.EscapeDataString(appVersion);
	}

	public static string randomClientId { get { return Guid.NewGuid().ToString(); } }

	public void SessionStart() { send("sc=start"); }

	public void SessionEnd() { send("sc=end"); }

	public void Event(string category, string action, string label, int value) {
		send("t=event&ec=" + Uri.EscapeDataString(category) + "&ea=" + Uri.EscapeDataString(action) +
			"&el=" + Uri.EscapeDataString(label) + "&ev=" + value);
	}

	private void send(string hit) { Console.WriteLine("analytics: " + common + "&" + hit); }
}
