using System;
using System.IO;
using Godot;
using Xunit;

/// <summary>
/// Each test builds the game as the start does, with user:// in a new temporary folder.
/// </summary>
public class GameTests
{
	private readonly string save;
	private SceneTree tree;

	public GameTests()
	{
		var data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
		save = Path.Combine(data, "godot", "app_userdata", "Game", "bestscore.save");
		StaticHolder.BestScore = 0;
		StaticHolder.DMValue = false;
		StaticHolder.DMCheck = false;
		tree = Start.Build();
	}

	private T Get<T>(string path) where T : Node => tree.CurrentScene.GetNode<T>(path);

	private void Do(params string[] commands)
	{
		foreach (var command in commands)
			Start.Run(tree, command);
	}

	[Fact]
	public void StartScreenShowsTheSavedBestScoreAndWaitsForTheFirstClick()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(save));
		File.WriteAllText(save, "7\n");
		tree = Start.Build();
		Do("5");
		Assert.True(tree.Paused);
		Assert.Equal(new Vector2(300, 300), Get<Bird>("Bird").Position);
		Assert.Equal("7", Get<Label>("UI/BestScore").Text);
		Assert.True(Get<Label>("UI/Text1").Visible && Get<TextureButton>("UI/HintButton").Visible);
		Do("ClickButton", "1");
		Assert.False(tree.Paused);
		Assert.False(Get<Label>("UI/Text1").Visible || Get<TextureButton>("UI/HintButton").Visible);
	}

	[Fact]
	public void BackgroundScrollsWithTheSpeedAndWraps()
	{
		var fpbg = Get<Fpbg>("Fpbg");
		Do("Click", "1", "2");
		Assert.Equal(958, fpbg.Position.X);
		StaticHolder.ChangeSpeedValue = 2;
		fpbg.Position = new Vector2(-956, 324);
		Do("2");
		Assert.Equal(2880, fpbg.Position.X);
	}

	[Fact]
	public void HintShowsAndHides()
	{
		Do("HintButton", "1");
		Assert.True(Get<Label>("UI/HintButton/GameHint").Visible);
		Do("HintVisible", "1");
		Assert.False(Get<Label>("UI/HintButton/GameHint").Visible);
	}

	[Fact]
	public void DeveloperModeZeroesAndFreezesTheScoreAndAppliesEffectsAtOnce()
	{
		var bird = Get<Bird>("Bird");
		Do("Click", "1");
		bird.ChangeScore(5);
		Do("DMValue", "1");
		bird.ChangeScore();
		Assert.Equal("0", Get<Label>("UI/Score").Text);
		Do("ChangeGravity", "ChangeGravityPlus", "ChangeSpeedMinus", "1");
		Assert.True(Get<AnimatedSprite2D>("Bird/Texture").FlipV);
		Assert.Equal(2, bird.CGP);
		Assert.True(StaticHolder.ChangeSpeedValue < 1);
		Do("DMValue", "1", "ChangeGravityPlus", "1");
		Assert.False(StaticHolder.DMValue);
		Assert.Equal(2, bird.CGP);
	}

	[Fact]
	public void TouchButtonsPressTheirActions()
	{
		Assert.Equal(OperatingSystem.IsAndroid(), Get<Button>("UI/ChangeGravityButton").Visible);
		Do("Click", "1", "DMValue", "1", "ChangeGravityButton", "ChangeGravityPlusButton", "ChangeSpeedPlusButton", "1");
		Assert.True(Get<AnimatedSprite2D>("Bird/Texture").FlipV);
		Assert.Equal(2, Get<Bird>("Bird").CGP);
		Assert.True(StaticHolder.ChangeSpeedValue > 1);
		Do("ChangeGravityMinusButton", "ChangeSpeedMinusButton", "1");
		Assert.Equal(1, Get<Bird>("Bird").CGP);
		Assert.Equal(1, StaticHolder.ChangeSpeedValue);
	}

	[Fact]
	public void RestartBuildsAPausedSceneKeepingTheBestScoreAndExitQuits()
	{
		var bird = Get<Bird>("Bird");
		Do("Click", "1");
		bird.ChangeScore(4);
		bird.ChangeBestScore();
		Do("RestartButton", "1");
		Assert.True(tree.Paused);
		Assert.NotSame(bird, Get<Bird>("Bird"));
		Assert.Equal("0", Get<Label>("UI/Score").Text);
		Assert.Equal("4", Get<Label>("UI/BestScore").Text);
		Assert.True(Start.Run(tree, "1"));
		Assert.False(Start.Run(tree, "ExitButton"));
	}
}
