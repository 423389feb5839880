/*
 * Drives the player body: each physics step adds scaled gravity, applies a Click impulse, handles
 * gravity actions gated by StaticHolder flags, clamps vertical speed and moves. Touching a Tube or
 * the body named Barrier2 saves any new best score and pauses the tree with the Pause panel shown.
 */
using Godot;

public partial class Bird : CharacterBody2D
{
	private float GravityScale = 1;
	private float ChangeGravityPower = 1;
	private float Score = 0;

	public const float MaxSpeed = 1000f;
	public float CGP { get { return ChangeGravityPower; } }

	/// <summary>
	/// The default -1 means add one, and any other value replaces the score. Nothing changes while
	/// DMValue is set.
	/// </summary>
	public void ChangeScore(int delta = -1)
	{
		if (StaticHolder.DMValue) return;
		if (delta == -1) Score++;
		else Score = delta;
		GetNode("/root/MainScene/UI").GetNode<Label>("Score").Text = Score.ToString();
	}
	public void ChangeBestScore()
	{
		StaticHolder.BestScore = Score;
		GetNode("/root/MainScene/UI").GetNode<Label>("BestScore").Text = Score.ToString();

		using var SaveFile = FileAccess.Open("user://bestscore.save", FileAccess.ModeFlags.Write);
		SaveFile.StoreLine(Score.ToString());
	}


	public override void _PhysicsProcess(double delta)
	{
		var velocity = Velocity;
		velocity += GravityScale * ChangeGravityPower * GetGravity() * (float)delta * 2;

		if (Input.IsActionJustPressed("Click"))
		{
			// With gravity 980 at 60 steps a second, a step adds about 32.7 downward, while a
			// Click removes about 1307, which the clamp below limits to -1000.
			velocity -= 80 * GravityScale * ChangeGravityPower * GetGravity() * (float)delta;
		}

		if (Input.IsActionJustPressed("ChangeGravity") && (StaticHolder.DMCheck || StaticHolder.DMValue))
		{
			GravityScale *= -1;
			GetNode<AnimatedSprite2D>("Texture").FlipV = !GetNode<AnimatedSprite2D>("Texture").FlipV;
			// Clearing DMCheck makes a press raised by Tube act once, unless DMValue is set.
			StaticHolder.DMCheck = false;
		}
		if (Input.IsActionJustPressed("ChangeGravityPlus") && (StaticHolder.DMCheck || StaticHolder.DMValue))
		{
			ChangeGravityPower *= 2;
			StaticHolder.DMCheck = false;
		}
		if (Input.IsActionJustPressed("ChangeGravityMinus") && (StaticHolder.DMCheck || StaticHolder.DMValue))
		{
			ChangeGravityPower /= 2;
			StaticHolder.DMCheck = false;
		}
		if (velocity.Y > MaxSpeed)
			velocity.Y = MaxSpeed;
		if (velocity.Y < -MaxSpeed)
			velocity.Y = -MaxSpeed;

		Velocity = velocity;
		MoveAndSlide();

		for (int i = 0; i < GetSlideCollisionCount(); i++)
		{
			var Collider = (StaticBody2D)GetSlideCollision(i).GetCollider();
			if (Collider is Tube || Collider.Name == "Barrier2")
			{
				if (Score > StaticHolder.BestScore) ChangeBestScore();
				GetNode("/root/MainScene/UI").GetNode<Panel>("Pause").Visible = true;
				GetTree().Paused = true;
			}
		}
	}
}
