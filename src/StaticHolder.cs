/*
 * Keeps the best score, a speed value and two flags in static fields, so they persist across scene
 * reloads. Its _Process toggles DMValue when the matching input action fires.
 */
using Godot;

public partial class StaticHolder : Node
{
	static float changespeedvalue = 1;
	private Bird Player;
	static float best_score;
	static bool dmcheck = false;
	static bool dmvalue = false;
	public static float BestScore
	{
		get{ return best_score; }
		set{ best_score = value; }
	}
	public static float ChangeSpeedValue
	{
		get { return changespeedvalue; }
		set { changespeedvalue = value; }
	}
	public static bool DMCheck
	{
		get { return dmcheck; }
		set { dmcheck = value; }
	}
	public static bool DMValue
	{
		get { return dmvalue; }
		set { dmvalue = value; }
	}

	public override void _Ready()
	{
		
	}
	
	public override void _Process(double delta)
	{
		// The Bird is looked up again every frame, so this node path must resolve whenever this
		// node processes.
		Player = GetNode<Bird>("/root/MainScene/Bird");
		if (Input.IsActionJustPressed("DMValue"))
		{
			// ChangeScore runs while DMValue still holds its old value, because the flag flips
			// only on the next line.
			Player.ChangeScore(0);
			DMValue = !DMValue;
		}
	}
}
