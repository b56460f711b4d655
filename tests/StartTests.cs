using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameShowsTheMapWithStartingMoneyAndStorage()
	{
		Player player = Play.Start("start");
		Assert.Contains("screen: Main", player.Show());

		player.Tap("UIRoot/ScreenSystem/MainMenu", "OnPlay", null);
		string screen = player.Show();

		Assert.Contains("screen: MapView", screen);
		Assert.Contains("UIRoot/TopMenu/m_MoneyLabel: 1,000", screen);
		Assert.Contains("UIRoot/TopMenu/m_StorageLabel: 0/100", screen);
	}
}
