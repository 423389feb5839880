// The start does the Godot host's part: it builds the nodes of project.godot and the main scene, connects
// their signals and runs frames on commands from standard input.
using System;
using System.Linq;
using Godot;

public static class Start
{
	public static void Main()
	{
		var tree = Build();
		string line;
		while ((line = Console.ReadLine()) != null && Run(tree, line.Trim()))
		{
		}
	}

	public static SceneTree Build()
	{
		var tree = new SceneTree { MainScene = MainScene };
		TranslationServer.SetLocale("ru");
		tree.Root.AddChild(new StaticHolder { Name = "StaticHolder" });
		tree.Root.AddChild(tree.CurrentScene = MainScene());
		return tree;
	}

	private static Node MainScene()
	{
		var scene = new Node2D { Name = "MainScene" };
		var bird = new Bird { Name = "Bird", Position = new Vector2(300, 300) };
		Box(bird, "Shape", 0, 40, 40);
		bird.AddChild(new AnimatedSprite2D { Name = "Texture" });
		scene.AddChild(bird);
		for (int i = 1; i <= 3; i++)
		{
			// A tube's gap is 300 px tall around its position, with the Hitbox in it.
			var tube = new Tube { Name = "Tube" + i, Position = new Vector2(500 + 700 * i, 0) };
			Box(tube, "Top", -1150, 100, 2000);
			Box(tube, "Bottom", 1150, 100, 2000);
			var area = new Area2D { Name = "Area2D" };
			Box(area, "Hitbox", 0, 20, 300).AddChild(new AnimatedSprite2D { Name = "PortalAnim", Animation = "NoneEffect" });
			area.BodyEntered += tube.ScoreUP;
			tube.AddChild(area);
			scene.AddChild(tube);
		}
		scene.AddChild(new Fpbg { Name = "Fpbg", Position = new Vector2(960, 540) });
		scene.AddChild(new Fpbg { Name = "Fpbg2", Position = new Vector2(2880, 540) });
		var barrier = new StaticBody2D { Name = "Barrier2", Position = new Vector2(960, 1032) };
		Box(barrier, "Shape", 0, 4000, 64);
		scene.AddChild(barrier);

		var ui = new Text1 { Name = "UI", ProcessMode = Node.ProcessModeEnum.Always };
		ui.AddChild(new Label { Name = "Score", Text = "0" });
		ui.AddChild(new Label { Name = "BestScore", Text = "0" });
		ui.AddChild(new Label { Name = "Text1", Text = "START" });
		var hint = new TextureButton { Name = "HintButton" };
		hint.AddChild(new Label { Name = "GameHint", Text = "HINT", Visible = false });
		ui.AddChild(hint);
		var pause = new Panel { Name = "Pause", Visible = false };
		pause.AddChild(new RestartButton { Name = "RestartButton" });
		pause.AddChild(new Button { Name = "ExitButton" });
		ui.AddChild(pause);
		foreach (var name in new[] { "TranslateButton", "ChangeGravityButton", "ChangeSpeedPlusButton", "ChangeSpeedMinusButton", "ChangeGravityPlusButton", "ChangeGravityMinusButton" })
			ui.AddChild(new Button { Name = name, Visible = false });
		ui.AddChild(new Button { Name = "ClickButton" });
		// Each button's Pressed goes to the Text1 handler named after it, as the scene connects them.
		foreach (var button in ui.Subtree().OfType<BaseButton>())
			button.Pressed += (Action)Delegate.CreateDelegate(typeof(Action), ui, button.Name + "Pressed");
		scene.AddChild(ui);
		return scene;
	}

	private static CollisionShape2D Box(Node parent, string name, float y, float width, float height)
	{
		var box = new CollisionShape2D { Name = name, Position = new Vector2(0, y), Shape = new RectangleShape2D { Size = new Vector2(width, height) } };
		parent.AddChild(box);
		return box;
	}

	/// <summary>
	/// Presses a button or runs a number of frames and prints the screen; any other word presses that action.
	/// False once the game quits.
	/// </summary>
	public static bool Run(SceneTree tree, string command)
	{
		var button = tree.CurrentScene.Subtree().OfType<BaseButton>().FirstOrDefault(each => each.Name == command);
		if (button != null)
			button.Press();
		else if (int.TryParse(command, out var frames))
		{
			for (int i = 0; i < frames && !tree.Quitting; i++)
				tree.Frame();
			var bird = tree.CurrentScene.GetNode<Bird>("Bird");
			Console.WriteLine($"{(tree.Paused ? "paused" : "running")}, speed {StaticHolder.ChangeSpeedValue}, gravity {bird.CGP}, developer mode {StaticHolder.DMValue}");
			Show(tree.CurrentScene, "");
		}
		else
			Input.ActionPress(command);
		return !tree.Quitting;
	}

	/// <summary>
	/// Prints the visible nodes: positions, animations and label texts.
	/// </summary>
	private static void Show(Node node, string indent)
	{
		if (node is CanvasItem item && !item.Visible) return;
		var text = node switch
		{
			Label label => ": " + TranslationServer.Translate(label.Text),
			AnimatedSprite2D sprite => ": " + sprite.Animation + (sprite.FlipV ? ", flipped" : ""),
			Node2D body => $" ({body.Position.X:F0}, {body.Position.Y:F0})",
			_ => ""
		};
		var shape = node is Area2D || node is CollisionShape2D;
		if (!shape)
			Console.WriteLine(indent + node.Name + text);
		foreach (var child in node.GetChildren())
			Show(child, shape ? indent : indent + "  ");
	}
}
