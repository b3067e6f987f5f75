// Stand-in for the appnext ad SDK, written for this project: it prints what it would do on a phone.
using System;

public static class appnextAndroid
{
	public static void showPopupInActivity(string placement) { Console.WriteLine("appnext: popup " + placement); }
	public static void hideMoreGames() { Console.WriteLine("appnext: hide more games"); }
}
