/*
 * Scrolls left at 60 pixels a second times ChangeSpeedValue and jumps from X -960 back to 2880.
 */
using Godot;

public partial class Fpbg : Sprite2D
{
	public override void _Ready()
	{
	}

	public override void _Process(double delta)
	{
		Position += new Vector2(-60 * (float)delta * StaticHolder.ChangeSpeedValue, 0);
        if (Position.X <= -960)
        {
            Position = new Vector2(2880, Position.Y); 
        }
    }
}
