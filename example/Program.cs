// The host's part, as RootPro CAD does it: loads an add-in, starts it, runs its macro command on a drawing, and stops it.
// Arguments: the add-in's DLL, a drawing file, the name of the macro command to run.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;

static class Program
{
	/// <summary>
	/// Builds a document from the drawing file and starts the add-in. It runs the macro, then
	/// prompts for values until no command is active, prints each drawing's shape types and finally
	/// stops the add-in.
	/// </summary>
	static void Main(string[] args)
	{
		// One shape a line; a line "drawing" starts the next drawing.
		Document document = new Document();
		// A first drawing exists before reading, so shapes before any "drawing" line have
		// somewhere to go. A file starting with "drawing" leaves the first one empty.
		document.Drawings.Add(new Drawing());
		foreach (string line in File.ReadAllLines(args[1]))
		{
			string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			double[] numbers = words.Skip(1).Select(word => double.Parse(word, CultureInfo.InvariantCulture)).ToArray();
			switch (words.FirstOrDefault())
			{
				// A blank line or one of only spaces has no words and is skipped.
				case null: break;
				case "drawing": document.Drawings.Add(new Drawing()); break;
				// Fewer than four numbers throws IndexOutOfRangeException, and extra numbers are
				// ignored. Polyline takes all numbers as x, y pairs, and the shapes below use only
				// the first.
				case "line": document.Drawings.Last().Shapes.Add(new LineShapeClass(numbers[0], numbers[1], numbers[2], numbers[3])); break;
				case "polyline": document.Drawings.Last().Shapes.Add(new PolylineShapeClass(numbers)); break;
				case "circle": document.Drawings.Last().Shapes.Add(new CircleShapeClass(numbers[0])); break;
				case "arc": document.Drawings.Last().Shapes.Add(new ArcShapeClass(numbers[0])); break;
				case "ellipse": document.Drawings.Last().Shapes.Add(new EllipseShapeClass(numbers[0])); break;
				case "ellipsearc": document.Drawings.Last().Shapes.Add(new EllipseArcShapeClass(numbers[0])); break;
				default: throw new FormatException("Unknown shape: " + line);
			}
		}

		// Single throws unless the DLL holds exactly one type assignable to ApplicationEntryPoint.
		Type type = Assembly.LoadFrom(args[0]).GetTypes().Single(t => typeof(ApplicationEntryPoint).IsAssignableFrom(t));
		ApplicationEntryPoint addIn = (ApplicationEntryPoint)Activator.CreateInstance(type);
		CommandManager manager = new CommandManager();
		addIn.ActiveDocument = document;
		addIn.CommandManager = manager;
		// The cast is needed because ApplicationEntryPoint implements both calls explicitly and
		// its own versions are protected.
		IEntryPoint entryPoint = addIn;
		entryPoint.FinishInitialization();
		Console.WriteLine("Macro commands: " + string.Join(", ", manager.MacroCommandNames));

		// An unknown macro name throws KeyNotFoundException.
		manager.RunMacroCommand(args[2]);
		// Cancel, or a handler state other than Continue, clears ActiveCommand and ends this loop.
		while (manager.ActiveCommand != null)
		{
			// Only the first parameter item is prompted for.
			ParameterItem item = manager.ActiveCommand.ParameterGroups[0];
			Console.Write(item.Name + " (" + item.Description + "): ");
			string input = Console.ReadLine();
			double value;
			// End of input cancels. A blank line enters an empty value. Unparseable text enters
			// nothing and the prompt repeats, while "1e2" enters 100.
			if (input == null)
			{
				manager.ActiveCommand.Cancel();
			}
			else if (input.Trim() == "")
			{
				manager.ActiveCommand.EnterValue(item.ID, null);
			}
			else if (double.TryParse(input, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			{
				manager.ActiveCommand.EnterValue(item.ID, value);
			}
		}

		Console.WriteLine();
		for (int i = 0; i < document.Drawings.Count; i++)
		{
			Console.WriteLine("Drawing " + (i + 1) + ": " + string.Join(" ", document.Drawings[i].Shapes.Select(shape => shape.GetType().Name)));
		}
		entryPoint.OnShutdown();
		// Listing the names again shows whether shutdown removed the add-in's macro.
		Console.WriteLine("Macro commands: " + string.Join(", ", manager.MacroCommandNames));
	}
}
