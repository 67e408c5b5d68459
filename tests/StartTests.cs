/*
 * Checks through xUnit that a fresh Game shows its loading progress and lands on the base page
 * with the silo icon, locked chain button and three garden slots in place, then that a gold change
 * outlives a restart.
 */
using CyreLor;
using CyreLor.UI;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
	[Fact]
	public void LoadsIntoTheBasePageAndKeepsTheProfile()
	{
		using(var game = new Game())
		{
			Assert.Contains("Loading... 6%", game.Output.ToString());
			Assert.Contains("Loading... 100%", game.Output.ToString());
			Assert.Equal(Page.Base, game.UI.CurrentPage);
			Assert.False(game.Active("WindowLoadingScreenFarm"));
			Assert.Equal("UI/Icons/Silo/silo_1", game.Find<Image>("WindowBackground/siloIcon").overrideSprite.name);
			Assert.False(game.Find<Button>("WindowBackground/btnChain").interactable);
			for(var i = 0; i < 3; i++)
				Assert.Equal(new[] { -300f, 0, 300 }[i], game.Find<UnityEngine.RectTransform>("WindowGarden/slotsParent/Slot_" + i).anchoredPosition.x);

			// The gold change comes before Restart, so the asserted 105 can only come from the
			// profile reloaded by the restart.
			game.Resource("gold").Increment(5);
			game.Restart();
			Assert.Equal(105, game.Resource("gold").Value);
		}
	}
}
