/*
 * Moves an obstacle left six pixels per physics step times the shared ChangeSpeedValue. Past X
 * -100 it rolls a weighted effect, sets its hitbox color and portal animation, and respawns at X
 * 2000 with Y from 20 to 620. ScoreUP, given the Bird that passed, adds a point and applies the
 * effect by setting DMCheck and pressing and releasing an action that the gated checks in Bird and
 * Tube look for.
 */
using Godot;
using System;
public partial class Tube : StaticBody2D
{
	enum Effect
	{
		None,
		SpeedUp,
		SpeedDown,
		InvGrav,
		GravUp,
		GravDown
	}

	/// <summary>
	/// Weights per Effect in declaration order, summing to 100, the top of the roll.
	/// </summary>
	int[] chances = new int[] { 80, 4, 4, 4, 4, 4 };
	Effect effect = Effect.None;

	private Bird Player;

	public override void _Ready()
	{
		// Each tube resets the shared speed to 1 when it becomes ready.
		StaticHolder.ChangeSpeedValue = 1f;
		Player = GetNode<Bird>("../Bird");
		Position = new Vector2(Position.X, (20 + GD.Randi() % 601));
	}

	public override void _PhysicsProcess(double delta)
	{
		// Every tube runs these checks, and with DMValue unset the first to act clears DMCheck, so
		// one press changes speed once.
		if (Input.IsActionJustPressed("ChangeSpeedPlus") && (StaticHolder.DMCheck || StaticHolder.DMValue))
		{
			StaticHolder.ChangeSpeedValue *= 2f;
			StaticHolder.DMCheck = false;
		}
		if (Input.IsActionJustPressed("ChangeSpeedMinus") && (StaticHolder.DMCheck || StaticHolder.DMValue))
		{
			StaticHolder.ChangeSpeedValue /= 2f;
			StaticHolder.DMCheck = false;
		}
		Position += new Vector2(-6 * StaticHolder.ChangeSpeedValue, 0);
		if (Position.X <= -100)
		{
			// Roll runs 0 to 100: 0-80 gives None, 81-84 SpeedUp, 85-88 SpeedDown, 89-92 InvGrav,
			// 93-96 GravUp, 97-100 GravDown.
			var Roll = GD.Randi() % 101;
			long sum = chances[0];
			int i = 0;
			while (Roll > sum)
			{
				i++;
				sum += chances[i];
			}
			effect = (Effect)i;
			if (effect == Effect.None)
			{
				GetNode<CollisionShape2D>("Area2D/Hitbox").DebugColor = new Color(0, 0, 0, 0);
				GetNode<AnimatedSprite2D>("Area2D/Hitbox/PortalAnim").Animation = "NoneEffect";
			}

			if (effect == Effect.InvGrav)
			{
				GetNode<CollisionShape2D>("Area2D/Hitbox").DebugColor = new Color(255, 0, 255, 255);
				GetNode<AnimatedSprite2D>("Area2D/Hitbox/PortalAnim").Animation = "InvGrav";
			}
			if (effect == Effect.SpeedUp)
			{
				GetNode<CollisionShape2D>("Area2D/Hitbox").DebugColor = new Color(0, 0, 255, 255);
				GetNode<AnimatedSprite2D>("Area2D/Hitbox/PortalAnim").Animation = "SpeedUp";
			}
			if (effect == Effect.SpeedDown)
			{
				GetNode<CollisionShape2D>("Area2D/Hitbox").DebugColor = new Color(255, 0, 0, 255);
				GetNode<AnimatedSprite2D>("Area2D/Hitbox/PortalAnim").Animation = "SpeedDown";
			}
			if (effect == Effect.GravUp)
			{
				GetNode<CollisionShape2D>("Area2D/Hitbox").DebugColor = new Color(0, 255, 0, 255);
				GetNode<AnimatedSprite2D>("Area2D/Hitbox/PortalAnim").Animation = "GravUp";
			}
			if (effect == Effect.GravDown)
			{
				GetNode<CollisionShape2D>("Area2D/Hitbox").DebugColor = new Color(255, 255, 0, 255);
				GetNode<AnimatedSprite2D>("Area2D/Hitbox/PortalAnim").Animation = "GravDown";
			}


			Position = new Vector2(2000, (20 + GD.Randi() % 601));
		}
	}


	public void ScoreUP(Node2D body)
	{
		((Bird)body).ChangeScore();
		if (effect == Effect.InvGrav)
		{
			StaticHolder.DMCheck = true;
			Input.ActionPress("ChangeGravity"); Input.ActionRelease("ChangeGravity");
		}
		// These bounds keep speed and gravity power at 0.5, 1 or 2: SpeedUp at 2 and SpeedDown at
		// 0.5 do nothing, while SpeedDown at 2 returns to 1.
		if (effect == Effect.SpeedUp && (StaticHolder.ChangeSpeedValue <= 1f))
		{
			StaticHolder.DMCheck = true;
			Input.ActionPress("ChangeSpeedPlus"); Input.ActionRelease("ChangeSpeedPlus");
		}
		if (effect == Effect.SpeedDown && (StaticHolder.ChangeSpeedValue >= 1f))
		{
			StaticHolder.DMCheck = true;
			Input.ActionPress("ChangeSpeedMinus"); Input.ActionRelease("ChangeSpeedMinus");
		}
		if (effect == Effect.GravUp && (Player.CGP <= 1f))
		{
			StaticHolder.DMCheck = true;
			Input.ActionPress("ChangeGravityPlus"); Input.ActionRelease("ChangeGravityPlus");
		}
		if (effect == Effect.GravDown && (Player.CGP >= 1f))
		{
			StaticHolder.DMCheck = true;
			Input.ActionPress("ChangeGravityMinus"); Input.ActionRelease("ChangeGravityMinus");
		}
	}
}
