using System.Collections.Generic;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class FlowTests
{
	[Fact]
	public void FlowFollowsLinksFromTheFlowFileAndLoadsTheirScenes()
	{
		Engine.Reset();
		List<string> built = new List<string>();
		Application.SceneBuilders["FrontEnd"] = () => built.Add("FrontEnd");
		Application.SceneBuilders["CombatArena"] = () => built.Add("CombatArena");
		FlowFacade flow = Facades<FlowFacade>.Instance;

		flow.Begin();
		flow.FollowLink("Play");
		ManagerFight._pInstance.ChooseEnemiesForMatch();
		ManagerFight._pInstance._pTeamPlayer1 = ManagerFight._pInstance._pTeamPlayer2 = ManagerFight._pInstance._pTeamPlayer3 = GameDefines.EFighters.BATMAN;
		flow.FollowLink("Fight");
		flow.FollowLink("Next");
		Assert.Equal("Game", flow.CurrentLocation);
		Assert.Equal(new[] { "FrontEnd", "FrontEnd", "CombatArena" }, built);

		HUD hud = new GameObject("HUD").AddComponent<HUD>();
		hud.enabled = false;
		hud.Pause();
		Assert.Equal("Paused", flow.CurrentLocation);
		flow.FollowLink("Nowhere");
		Assert.Equal("Paused", flow.CurrentLocation);
		flow.FollowLink("Back");
		hud.Back();
		Assert.Equal("Results", flow.CurrentLocation);
	}

	[Fact]
	public void CountdownTweenRunsInRealTimeAndCallsOnFinished()
	{
		Engine.Reset();
		HUD hud = new GameObject("HUD").AddComponent<HUD>();
		hud.enabled = false;
		GameObject countdown = new GameObject("Countdown");
		hud._countdownText = countdown.AddComponent<UILabel>();
		hud._countdownTween = countdown.AddComponent<TweenScale>();
		hud._countdownTween.from = Vector3.zero;
		hud._countdownTween.onFinished.Add(new EventDelegate(hud, "onCountDownTweenFinished"));
		hud._countdownFinal = new GameObject("Final").AddComponent<UISprite>();

		Time.timeScale = 0f;
		hud._countdownTween.ResetToBeginning();
		hud._countdownTween.PlayForward();
		Engine.Run(0.5f);
		Assert.Equal("", hud._countdownText.text);
		Assert.InRange(countdown.transform.localScale.x, 0.4f, 0.6f);

		Engine.Run(0.6f);
		Assert.Equal("2", hud._countdownText.text);
		Assert.True(hud._countdownTween.enabled);
		Assert.True(countdown.transform.localScale.x < 0.2f);
	}

	[Fact]
	public void LocalisationGivesStringsAndNodesByPath()
	{
		Engine.Reset();
		UILabel label = new GameObject("Title").AddComponent<UILabel>();
		GameObject shadow = new GameObject("Shadow");
		shadow.transform.parent = label.transform;
		UILabel shadowLabel = shadow.AddComponent<UILabel>();
		shadow.AddComponent<ComponentTextShadow>();

		ProjectScreenBase.SetLocalText(label, "Results.TitleWin");
		Assert.Equal("VICTORY!", label.text);
		Assert.Equal("VICTORY!", shadowLabel.text);

		Assert.Same(Facades<LocalisationFacade>.Instance, LocalisationFacade.Instance);
		Assert.Null(LocalisationFacade.Instance.GetString("Results.Nothing"));
		Assert.Null(LocalisationFacade.Instance.GetString("Results.TitleWin.Deeper"));
		LocalisationNode node = LocalisationFacade.Instance.GetNode("HowToPlay");
		string prefix = LocalisationFacade.Instance.GetString("HowToPlay.TextField");
		Assert.True(node._numChildren > 1);
		Assert.NotEmpty(node.GetString(prefix + "_01"));
	}
}
