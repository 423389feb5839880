using System;
using System.IO;
using Godot;
using Xunit;

/// <summary>
/// Each test builds the game as the start does, with user:// in a new temporary folder.
/// </summary>
public class GameTests : IDisposable
{
	private readonly string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
	private readonly string save;
	private SceneTree tree;

	public GameTests()
	{
		Environment.SetEnvironmentVariable("XDG_DATA_HOME", data);
		save = Path.Combine(data, "godot", "app_userdata", "Game", "bestscore.save");
		StaticHolder.BestScore = 0;
		StaticHolder.DMValue = false;
		tree = Start.Build();
	}

	public void Dispose()
	{
		if (Directory.Exists(data)) Directory.Delete(data, true);
	}

	private T Get<T>(string path) where T : Node => tree.CurrentScene.GetNode<T>(path);

	private void Do(params string[] commands)
	{
		foreach (var command in commands)
			Start.Run(tree, command);
	}

	// Rolls the tube's portal until it has the effect, then puts its gap on the bird for five frames.
	private void Pass(string name, string effect)
	{
		var tube = Get<Tube>(name);
		while (Get<AnimatedSprite2D>(name + "/Area2D/Hitbox/PortalAnim").Animation != effect)
		{
			// At x -100, a zero-delta physics step sends the tube back with a freshly picked
			// portal, so this loop rerolls until the wanted effect comes up.
			tube.Position = new Vector2(-100, 0);
			tube._PhysicsProcess(0);
		}
		// Same y as the bird and 40 px ahead: the 40 px bird box and the 20 px Hitbox overlap once
		// their centres are under (40 + 20) / 2 = 30 px apart, which the scroll must reach within
		// the five frames.
		tube.Position = Get<Bird>("Bird").Position + new Vector2(40, 0);
		Do("5");
	}

	[Fact]
	public void StartScreenShowsTheSavedBestScoreAndWaitsForTheFirstClick()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(save));
		File.WriteAllText(save, "7\n");
		// Built again after the save is written, since the tree from the constructor was built
		// before the file existed.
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
		// At speed 2, two frames carry it from -956 past the wrap point, and the test expects it
		// placed at 2880, where Fpbg2 starts.
		fpbg.Position = new Vector2(-956, 540);
		Do("2");
		Assert.Equal(2880, fpbg.Position.X);
		// Half a frame's delta at speed 2 moves it 1 px, the same as a full frame at speed 1 (960
		// to 958 over the two frames above).
		fpbg._Process(1 / 120.0);
		Assert.Equal(2879, fpbg.Position.X, 3);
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
		Do("ChangeGravityPlus", "1");
		Assert.Equal(2, bird.CGP);
		Do("DMValue", "1", "ChangeGravityPlus", "1");
		Assert.False(StaticHolder.DMValue);
		Assert.Equal(2, bird.CGP);
	}

	[Fact]
	public void TouchButtonsPressTheirActions()
	{
		// The touch buttons start visible only on Android.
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

	[Fact]
	public void TranslateSwitchesTheShownTextsBetweenRussianAndEnglish()
	{
		var screen = new StringWriter();
		Console.SetOut(screen);
		Do("1");
		Assert.Contains("Text1: Нажмите чтобы начать", screen.ToString());
		screen.GetStringBuilder().Clear();
		Do("Translate", "1");
		Assert.Contains("Text1: Click to start", screen.ToString());
		screen.GetStringBuilder().Clear();
		Do("TranslateButton", "1");
		Assert.Contains("Text1: Нажмите чтобы начать", screen.ToString());
	}

	[Fact]
	public void BirdFallsUnderDoubledGravityAndClicksThrowItUpWithinTheSpeedLimit()
	{
		var bird = Get<Bird>("Bird");
		Do("Click", "1", "10");
		// Doubled gravity of 980 is 1960 px/s²; over ten 1/60 s steps that is 1960 × 10 / 60 ≈
		// 326.67 px/s, so the expected value counts ten steps, not the eleven frames run since
		// Click.
		Assert.Equal(1960 * 10 / 60f, bird.Velocity.Y, 2);
		Assert.True(bird.Position.Y > 300);
		Do("Click", "1", "Click", "1");
		Assert.Equal(-Bird.MaxSpeed, bird.Velocity.Y);
		Do("70");
		Assert.Equal(Bird.MaxSpeed, bird.Velocity.Y);
	}

	[Fact]
	public void TubesScrollAndComeBackWithAPortalPickedByTheWeights()
	{
		var tube = Get<Tube>("Tube1");
		int none = 0;
		Do("Click", "1", "1");
		Assert.Equal(1194, tube.Position.X);
		for (int i = 0; i < 2000; i++)
		{
			tube.Position = new Vector2(-100, 0);
			tube._PhysicsProcess(0);
			var animation = Get<AnimatedSprite2D>("Tube1/Area2D/Hitbox/PortalAnim").Animation;
			Assert.Equal(animation == "NoneEffect", Get<CollisionShape2D>("Tube1/Area2D/Hitbox").DebugColor.A == 0);
			Assert.Equal(2000, tube.Position.X);
			Assert.InRange(tube.Position.Y, 20, 620);
			none += animation == "NoneEffect" ? 1 : 0;
		}
		// Over 2000 rolls, NoneEffect is expected 70 to 90 percent of the time.
		Assert.InRange(none, 1400, 1800);
		StaticHolder.ChangeSpeedValue = 4;
		Do("RestartButton", "1");
		Assert.Equal(1, StaticHolder.ChangeSpeedValue);
	}

	[Fact]
	public void PassingAGapScoresOnce()
	{
		Do("Click", "1");
		Pass("Tube1", "NoneEffect");
		Do("10");
		Assert.Equal("1", Get<Label>("UI/Score").Text);
	}

	[Fact]
	public void InvGravPortalFlipsGravitySoAClickThrowsTheBirdDown()
	{
		Do("Click", "1");
		Pass("Tube1", "InvGrav");
		Assert.True(Get<AnimatedSprite2D>("Bird/Texture").FlipV);
		Do("Click", "1");
		Assert.Equal(Bird.MaxSpeed, Get<Bird>("Bird").Velocity.Y);
	}

	[Fact]
	public void SpeedPortalsActOnceAndOnlyAwayFromOneInAStep()
	{
		Do("Click", "1");
		Pass("Tube1", "SpeedUp");
		Pass("Tube2", "SpeedUp");
		Assert.Equal(2, StaticHolder.ChangeSpeedValue);
		Pass("Tube3", "SpeedDown");
		Assert.Equal(1, StaticHolder.ChangeSpeedValue);
	}

	[Fact]
	public void GravityPortalsActOnlyAwayFromOneInAStep()
	{
		Do("Click", "1");
		Pass("Tube1", "GravDown");
		Pass("Tube2", "GravDown");
		Assert.Equal(0.5f, Get<Bird>("Bird").CGP);
		Pass("Tube3", "GravUp");
		Assert.Equal(1, Get<Bird>("Bird").CGP);
	}

	[Fact]
	public void TouchingTheGroundOrATubeEndsTheRunAndSavesANewBest()
	{
		Do("Click", "1");
		Get<Bird>("Bird").ChangeScore(3);
		// Ninety frames let the bird fall from y 300 onto Barrier2, whose 64 px box centred at y
		// 1032 starts at y 1000.
		Do("90");
		Assert.True(tree.Paused && Get<Panel>("UI/Pause").Visible);
		tree = Start.Build();
		Assert.Equal("3", Get<Label>("UI/BestScore").Text);
		Do("Click", "1");
		// Tube1's Top box, centred 1150 px above y 500, reaches down to y 350 and spans x 290 to
		// 390, so it covers the bird's box near (300, 300).
		Get<Tube>("Tube1").Position = new Vector2(340, 500);
		Do("1");
		Assert.True(tree.Paused && Get<Panel>("UI/Pause").Visible);
		Assert.Equal("3", File.ReadAllText(save).Trim());
	}
}
