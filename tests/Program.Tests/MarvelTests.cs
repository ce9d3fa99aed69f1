using UnityEngine;
using Xunit;
using static Fighters;

// The Marvel game, started as `--marvel` starts it.
[Collection("Engine")]
public class MarvelTests
{
	[Fact]
	public void TheMarvelStartPlaysItsItemsFightersAndSpecialMoves()
	{
		Engine.Reset();
		try
		{
			Host.Start(marvel: true);
			Host.Run("click Unlocks");
			string shown = Host.Show();
			Assert.Contains("Name: \"KATANA\"", shown);
			Assert.DoesNotContain("Name: \"MALLET\"", shown);	// the DC game's
			Host.Run("click Back");
			Host.Run("click Play");
			Assert.Contains("Name: \"BLACK WIDOW\"", Host.Show());
			Host.Run("click Random");
			shown = Host.Show();
			for (int i = 1; i <= 3; i++)
				Assert.Matches("Villain" + i + ": picture (BARON_VON|HYDRA|LOKI|ULTRON_PRIME|ULTRON_VIBRANIUM)\n", shown);

			Host.Run("click Next");
			Host.Run("wait 4.5");
			Assert.True(SpecialMoveDamage() > 0f);
		}
		finally
		{
			GameDefines.GlobalDefines._pMarvel = false;
		}
	}
}
