// A plain stand-in for the Godot 4 engine, which cannot be had here: only the types and members that src/
// and the start call, doing that work for real (node tree and paths, frames, pause, input actions,
// user:// files and rectangle physics).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Godot
{
	public record struct Vector2(float X, float Y)
	{
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
		public static Vector2 operator *(Vector2 a, float f) => new Vector2(a.X * f, a.Y * f);
		public static Vector2 operator *(float f, Vector2 a) => a * f;
	}

	public record struct Color(float R, float G, float B, float A);

	public class GodotObject
	{
	}

	public class Node : GodotObject
	{
		public enum ProcessModeEnum
		{
			Inherit,
			Pausable,
			Always
		}

		private readonly List<Node> children = new List<Node>();
		private Node parent;
		internal SceneTree tree;

		public string Name { get; set; } = "";
		public ProcessModeEnum ProcessMode { get; set; }

		public virtual void _Ready()
		{
		}

		public virtual void _Process(double delta)
		{
		}

		public virtual void _PhysicsProcess(double delta)
		{
		}

		/// <summary>
		/// Returns the live child list, so removing from it detaches a node as Frame does; Godot's
		/// GetChildren returns a new array, where that removal would leave the tree as it was.
		/// </summary>
		public List<Node> GetChildren() => children;
		public Node GetParent() => parent;
		public SceneTree GetTree() => tree;

		// A subtree that enters the tree is all in it before _Ready runs, children first.
		public void AddChild(Node node)
		{
			node.parent = this;
			children.Add(node);
			if (tree == null) return;
			foreach (var each in node.Subtree())
				each.tree = tree;
			node.Ready();
		}

		private void Ready()
		{
			foreach (var child in children)
				child.Ready();
			_Ready();
		}

		internal IEnumerable<Node> Subtree()
		{
			return children.SelectMany(child => child.Subtree()).Prepend(this);
		}

		public Node GetNode(string path)
		{
			var node = path.StartsWith("/") ? tree.Root : this;
			var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			foreach (var part in path.StartsWith("/") ? parts.Skip(1) : parts)
				node = part == ".." ? node?.parent : node?.children.Find(child => child.Name == part);
			return node ?? throw new ArgumentException("No node at " + path);
		}

		public T GetNode<T>(string path) where T : Node => (T)GetNode(path);

		internal bool CanProcess()
		{
			for (var node = this; node != null; node = node.parent)
				if (node.ProcessMode != ProcessModeEnum.Inherit)
					return node.ProcessMode == ProcessModeEnum.Always || !tree.Paused;
			return !tree.Paused;
		}
	}

	public class CanvasItem : Node
	{
		public bool Visible { get; set; } = true;
	}

	public class Node2D : CanvasItem
	{
		public Vector2 Position { get; set; }
		public Vector2 GlobalPosition => GetParent() is Node2D parent ? parent.GlobalPosition + Position : Position;

		// Whether a rectangle of this node's own CollisionShape2D children overlaps one of the other's.
		internal bool Overlaps(Node2D other)
		{
			foreach (var a in GetChildren().OfType<CollisionShape2D>())
				foreach (var b in other.GetChildren().OfType<CollisionShape2D>())
				{
					var distance = a.GlobalPosition - b.GlobalPosition;
					var size = a.Shape.Size + b.Shape.Size;
					if (Math.Abs(distance.X) * 2 < size.X && Math.Abs(distance.Y) * 2 < size.Y) return true;
				}
			return false;
		}
	}

	public class Sprite2D : Node2D
	{
	}

	public class AnimatedSprite2D : Node2D
	{
		public bool FlipV { get; set; }
		public string Animation { get; set; } = "default";
	}

	public class Control : CanvasItem
	{
	}

	public class Label : Control
	{
		public string Text { get; set; } = "";
	}

	public class Panel : Control
	{
	}

	public class BaseButton : Control
	{
		public event Action Pressed;

		internal void Press()
		{
			Pressed?.Invoke();
		}
	}

	public class Button : BaseButton
	{
	}

	public class TextureButton : BaseButton
	{
	}

	public class RectangleShape2D
	{
		public Vector2 Size { get; set; }
	}

	public class CollisionShape2D : Node2D
	{
		public Color DebugColor { get; set; }
		public RectangleShape2D Shape { get; set; }
	}

	public class StaticBody2D : Node2D
	{
	}

	public record KinematicCollision2D(GodotObject Collider)
	{
		public GodotObject GetCollider() => Collider;
	}

	public class CharacterBody2D : Node2D
	{
		private readonly List<KinematicCollision2D> collisions = new List<KinematicCollision2D>();

		public Vector2 Velocity { get; set; }

		/// <summary>
		/// Always (0, 980) in this stub, whereas Godot returns the gravity acting on the body,
		/// taken from the project's default gravity and any area that overrides it.
		/// </summary>
		public Vector2 GetGravity() => new Vector2(0, 980);
		public int GetSlideCollisionCount() => collisions.Count;
		public KinematicCollision2D GetSlideCollision(int index) => collisions[index];

		// Moves by Velocity for one step, or stays put and records the static bodies it would overlap.
		public void MoveAndSlide()
		{
			collisions.Clear();
			Position += Velocity * SceneTree.Step;
			foreach (var body in GetTree().Root.Subtree().OfType<StaticBody2D>())
				if (Overlaps(body))
					collisions.Add(new KinematicCollision2D(body));
			// Any overlap undoes the whole step and leaves Velocity as it was, unlike Godot's
			// MoveAndSlide, which slides the body along the surface it hits and changes Velocity.
			if (collisions.Count > 0)
				Position -= Velocity * SceneTree.Step;
		}
	}

	public class Area2D : Node2D
	{
		private readonly HashSet<Node2D> inside = new HashSet<Node2D>();

		public event Action<Node2D> BodyEntered;

		internal void Flush(List<Node> nodes)
		{
			foreach (var body in nodes.OfType<CharacterBody2D>())
				if (!Overlaps(body))
					inside.Remove(body);
				else if (inside.Add(body))
					BodyEntered?.Invoke(body);
		}
	}

	public class SceneTree
	{
		internal const float Step = 1 / 60f;
		private bool reload;

		public readonly Node Root = new Node { Name = "root" };
		public bool Paused { get; set; }
		public Node CurrentScene { get; set; }
		public Func<Node> MainScene { get; set; }
		public bool Quitting { get; private set; }

		public SceneTree()
		{
			Root.tree = this;
		}

		public void ReloadCurrentScene()
		{
			reload = true;
		}

		public void Quit()
		{
			Quitting = true;
		}

		// One frame: areas report new bodies, then a physics step and a process step run over the tree.
		public void Frame()
		{
			var nodes = Root.Subtree().ToList();
			foreach (var area in nodes.OfType<Area2D>().Where(area => area.CanProcess()))
				area.Flush(nodes);
			foreach (var node in nodes.Where(node => node.CanProcess()))
				node._PhysicsProcess(Step);
			foreach (var node in nodes.Where(node => node.CanProcess()))
				node._Process(Step);
			Input.Flush();
			if (!reload) return;
			reload = false;
			Root.GetChildren().Remove(CurrentScene);
			Root.AddChild(CurrentScene = MainScene());
		}
	}

	// An action pressed before a frame or during it reads as just pressed until that frame ends.
	public static class Input
	{
		private static readonly HashSet<string> pressed = new HashSet<string>();

		public static void ActionPress(string action)
		{
			pressed.Add(action);
		}

		/// <summary>
		/// Does nothing here, whereas Godot releases the action; a press only ends when Flush runs
		/// at the end of a frame.
		/// </summary>
		public static void ActionRelease(string action)
		{
		}

		public static bool IsActionJustPressed(string action) => pressed.Contains(action);

		internal static void Flush()
		{
			pressed.Clear();
		}
	}

	public static class GD
	{
		private static readonly Random random = new Random();

		public static uint Randi() => (uint)random.NextInt64(1L << 32);
	}

	public static class OS
	{
		public static string GetName() => OperatingSystem.IsAndroid() ? "Android" : OperatingSystem.IsWindows() ? "Windows" : OperatingSystem.IsMacOS() ? "macOS" : "Linux";
	}

	public static class StringExtensions
	{
		public static float ToFloat(this string text)
		{
			return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0;
		}
	}

	// user:// is godot/app_userdata/Game in the user's data folder ($XDG_DATA_HOME or ~/.local/share).
	public class FileAccess : IDisposable
	{
		public enum ModeFlags
		{
			Read = 1,
			Write = 2
		}

		private readonly StreamReader reader;
		private readonly StreamWriter writer;

		private FileAccess(string path, ModeFlags flags)
		{
			// A missing file throws from StreamReader in this stub, whereas Godot's
			// FileAccess.Open returns null when it cannot open the file.
			if (flags == ModeFlags.Read)
				reader = new StreamReader(path);
			else
				writer = new StreamWriter(path);
		}

		private static string Global(string path)
		{
			var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "godot", "app_userdata", "Game");
			return path.Replace("user://", folder + "/");
		}

		public static bool FileExists(string path) => File.Exists(Global(path));

		public static FileAccess Open(string path, ModeFlags flags)
		{
			var file = Global(path);
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			return new FileAccess(file, flags);
		}

		public void StoreLine(string line)
		{
			writer.Write(line + "\n");
		}

		public string GetLine() => reader.ReadLine() ?? "";

		public void Dispose()
		{
			reader?.Dispose();
			writer?.Dispose();
		}
	}

	public static class TranslationServer
	{
		private static readonly string[][] table = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "translations.csv")).Select(line => line.Split(',')).ToArray();
		private static string locale = "en";

		public static void SetLocale(string value)
		{
			locale = value;
		}

		// A key's text in the current locale, as Godot shows a label's text; other texts stay as they are.
		public static string Translate(string key)
		{
			return table.FirstOrDefault(row => row[0] == key)?[Array.IndexOf(table[0], locale)] ?? key;
		}
	}
}
