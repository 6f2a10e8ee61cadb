using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MidQuest.Tests
{
	public class StartTests : World
	{
		[Fact]
		public void BootShowsTheLoadingStepsLoadsTheHouseAndOpensTheMainMenu()
		{
			MQGameManager game = Boot(MQGameManager.Mode.Demo);

			Assert.Contains("Log: Loading House", Host.log);
			Assert.Contains("Log: House Loaded", Host.log);
			Assert.True(game.houseLoaded);
			Assert.True(game.HasGameLoaded());
			Assert.Equal(15, Object.FindObjectsOfType<MQZone>().Count(z => z.activeState == MQZoneManager.TimePeriod.ModernDay));
			Text version = GameObject.Find("Main Menu/versionLabel").GetComponent<Text>();
			Frames(1);
			Assert.Equal("Version demo " + MidQuest.Play.GameScene.VersionNumber, version.text);
			Assert.Equal("Start game", GameObject.Find("Main Menu/newGameButton").GetComponent<Text>().text);
		}
	}
}
