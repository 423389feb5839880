/*
 * Sets up the game's UI. On start it shows the touch buttons on Android, loads the saved best
 * score into a label and into StaticHolder, and pauses the tree. Each frame it handles three
 * actions: the first Click unpauses and hides the intro, Translate cycles the locale, and
 * HintVisible toggles the hint. Most button handlers press and release an input action instead of
 * acting directly, so the same polling code serves keyboard and touch.
 */
using Godot;

public partial class Text1 : Control
{
	private string[] locales = new string[] {"ru", "en"};
	private int current_locale = 0;
	/// <summary>
	/// Keeps the unpause-and-hide branch to the first Click only.
	/// </summary>
	private bool FirstPress = true;

	public override void _Ready()
	{
		if (OS.GetName() == "Android")
		{
			GetNode<Button>("TranslateButton").Visible = true;
			GetNode<Button>("ChangeGravityButton").Visible = true;
			GetNode<Button>("ChangeSpeedPlusButton").Visible = true;
			GetNode<Button>("ChangeSpeedMinusButton").Visible = true;
			GetNode<Button>("ChangeGravityPlusButton").Visible = true;
			GetNode<Button>("ChangeGravityMinusButton").Visible = true;
		}

		if (FileAccess.FileExists("user://bestscore.save"))
		{
			// Only the first line is read; the label shows it as raw text, while StaticHolder gets
			// it parsed as a float.
			using (var f = FileAccess.Open("user://bestscore.save", FileAccess.ModeFlags.Read))
			{
				var best_score = f.GetLine();
				GetNode<Label>("BestScore").Text = best_score;
				StaticHolder.BestScore = best_score.ToFloat();
			}
		}

		// The tree stays paused until the first Click is handled in _Process.
		GetTree().Paused = true;
	}

	public override void _Process(double delta)
	{
		if (Input.IsActionJustPressed("Click") && FirstPress)
		{
			GetNode<Label>("Text1").Visible = false;
			GetNode<TextureButton>("HintButton").Visible = false;
			GetTree().Paused = false;
			FirstPress = false;
		}

		if (Input.IsActionJustPressed("Translate"))
		{
			// Wraps through locales, e.g. index 1 becomes 2 % 2 = 0, back to "ru".
			current_locale++;
			current_locale %= locales.Length;
			TranslationServer.SetLocale(locales[current_locale]);
		}
		
		if (Input.IsActionJustPressed("HintVisible"))
		{
			// Flips the hint by reading its current visibility, so each press alternates shown and
			// hidden.
			GetNode<Label>("/root/MainScene/UI/HintButton/GameHint").Visible = !GetNode<Label>("/root/MainScene/UI/HintButton/GameHint").Visible;
		}
	}

	public void RestartButtonPressed()
	{
		GetTree().ReloadCurrentScene();
	}

	public void ExitButtonPressed()
	{
		GetTree().Quit();
	}

	public void TranslateButtonPressed()
	{
		// Cycles the locale directly rather than simulating Translate, so the Translate branch in
		// _Process does not also run.
		current_locale++;
		current_locale %= locales.Length;
		TranslationServer.SetLocale(locales[current_locale]);
	}
	
	public void ChangeGravityButtonPressed()
	{
		// Pressing and releasing at once stands in for one tap, leaving the action unpressed
		// afterward.
		Input.ActionPress("ChangeGravity");
		Input.ActionRelease("ChangeGravity");
	}
	
	public void ChangeSpeedPlusButtonPressed()
	{
		Input.ActionPress("ChangeSpeedPlus");
		Input.ActionRelease("ChangeSpeedPlus");
	}
	
	public void ChangeSpeedMinusButtonPressed()
	{
		Input.ActionPress("ChangeSpeedMinus");
		Input.ActionRelease("ChangeSpeedMinus");
	}
	
	public void ChangeGravityPlusButtonPressed()
	{
		Input.ActionPress("ChangeGravityPlus");
		Input.ActionRelease("ChangeGravityPlus");
	}
	
	public void ChangeGravityMinusButtonPressed()
	{
		Input.ActionPress("ChangeGravityMinus");
		Input.ActionRelease("ChangeGravityMinus");
	}
	
	public void ClickButtonPressed()
	{
		// Routes through Click, so the on-screen button reaches the same first-press branch as
		// other input.
		Input.ActionPress("Click");
		Input.ActionRelease("Click");
	}
	
	public void HintButtonPressed()
	{
		Input.ActionPress("HintVisible");
		Input.ActionRelease("HintVisible");
	}
}
