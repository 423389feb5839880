/*
 * A Button whose ready and per-frame hooks do nothing.
 */
using Godot;

public partial class RestartButton : Button
{
    public override void _Ready()
    {
    }

    public override void _Process(double delta)
    {
    }
}
