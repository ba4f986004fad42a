/*
 * Runs each add-in type through the host's start sequence against a fresh document of two
 * drawings. Each drawing holds small shapes followed by shapes that should stay. Start hands the
 * add-in the document and command manager, calls FinishInitialization and runs the macro. The
 * tests expect that macro to leave a command active. Enter then feeds one value to parameter 0 and
 * reports the state the command's handlers left and whether any form opened. xUnit makes a new
 * instance per test, so every test starts with fresh shapes and an empty manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.Tools.Applications.Runtime;
using RCAddInSmallCleanCS;
using RootPro.RootProCAD;
using RootPro.RootProCAD.Command;
using Xunit;

// Both add-ins, started as the host starts them. Their message boxes are real: run under xvfb-run.
public class SmallCleanTests
{
	private const string MacroName = "小さい図形の削除";

	private readonly Document document = new Document();

	private readonly CommandManager manager = new CommandManager();

	// Per drawing: the shapes that stay at a threshold of 5 (those of size 5 exactly at it), and the ones that go.
	private readonly Shape[][] kept =
	{
		new Shape[] { new LineShapeClass(0, 0, 3, 4), new PolylineShapeClass(0, 0, 3, 0, 3, 2), new CircleShapeClass(5), new EllipseShapeClass(6) },
		new Shape[] { new ArcShapeClass(5), new EllipseArcShapeClass(5), new PolylineShapeClass(0, 0, 9, 0) },
	};

	/// <summary>
	/// Sizes sit just under 5: line (0,0)-(3,3.9) is about 4.92 long against 5 for (0,0)-(3,4), and
	/// polyline 2+2.9 = 4.9 against 3+2 = 5.
	/// </summary>
	private readonly Shape[][] small =
	{
		new Shape[] { new LineShapeClass(0, 0, 3, 3.9), new PolylineShapeClass(0, 0, 2, 0, 2, 2.9), new CircleShapeClass(4.9) },
		new Shape[] { new ArcShapeClass(1), new EllipseShapeClass(4.9), new EllipseArcShapeClass(2), new LineShapeClass(1, 1, 2, 2) },
	};

	public static readonly TheoryData<Type> AddIns = new TheoryData<Type> { typeof(RootProCADApplication), typeof(AppAddIn) };

	private IEntryPoint Start(Type addInType)
	{
		// Small shapes come first, so after a deletion the drawing's remaining list is exactly
		// kept[i] in order. Shapes are then compared by reference.
		for (int i = 0; i < kept.Length; i++)
		{
			Drawing drawing = new Drawing();
			drawing.Shapes.AddRange(small[i].Concat(kept[i]));
			document.Drawings.Add(drawing);
		}
		ApplicationEntryPoint addIn = (ApplicationEntryPoint)Activator.CreateInstance(addInType);
		addIn.ActiveDocument = document;
		addIn.CommandManager = manager;
		((IEntryPoint)addIn).FinishInitialization();
		// Enter reads manager.ActiveCommand, so the tests rely on this macro starting a command.
		manager.RunMacroCommand(MacroName);
		return (IEntryPoint)addIn;
	}

	// Enters a value into the active command; returns the state it left and whether a message box was shown.
	private Tuple<CommandState, bool> Enter(double? value)
	{
		CommandState state = CommandState.Continue;
		bool shown = false;
		// Handlers run in the order they were added, so this one, added last, reads the
		// CommandState left by any handler added before it.
		manager.ActiveCommand.ParameterChanged += (sender, e) => state = e.CommandState;
		// A Windows Forms timer ticks only while a message loop runs on this thread, such as the
		// one a modal window opens. With no window, shown stays false. Disposing it after
		// EnterValue keeps ticks out of later tests.
		using (Timer timer = new Timer { Interval = 200 })
		{
			timer.Tick += (sender, e) =>
			{
				// The list is a copy because closing a form removes it from OpenForms during the
				// loop.
				foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
				{
					form.Close();
					shown = true;
				}
			};
			timer.Start();
			manager.ActiveCommand.EnterValue(0, value);
		}
		return Tuple.Create(state, shown);
	}

	/// <summary>
	/// Compared before and after a value to prove no shape was deleted.
	/// </summary>
	private int ShapeCount => document.Drawings.Sum(drawing => drawing.Shapes.Count);

	[Theory, MemberData(nameof(AddIns))]
	public void StartUpRegistersTheMacroAndItsCommand(Type addInType)
	{
		Start(addInType);
		Assert.Equal(new[] { MacroName }, manager.MacroCommandNames);
		ParameterItem parameter = manager.ActiveCommand.GetParameterItemByID(0);
		Assert.Equal("削除する閾値", parameter.Name);
		Assert.IsType<DoubleParameterItem>(parameter);
	}

	/// <summary>
	/// A Finish state makes EnterValue cancel the command, so ActiveCommand becomes null. Continue
	/// keeps it waiting for another value, and the check at the end expects exactly that.
	/// </summary>
	[Theory]
	[InlineData(typeof(RootProCADApplication), CommandState.Finish)]
	[InlineData(typeof(AppAddIn), CommandState.Continue)]
	public void AThresholdDeletesTheSmallerShapesOfEveryDrawing(Type addInType, CommandState expected)
	{
		Start(addInType);
		Assert.Equal(Tuple.Create(expected, true), Enter(5));
		for (int i = 0; i < kept.Length; i++)
		{
			Assert.Equal(kept[i], document.Drawings[i].Shapes);
		}
		Assert.Equal(expected == CommandState.Continue, manager.ActiveCommand != null);
	}

	[Theory, MemberData(nameof(AddIns))]
	public void AThresholdOver100IsRefused(Type addInType)
	{
		Start(addInType);
		int count = ShapeCount;
		// 100.5 is just over the limit, and the expected result is Cancel, a shown window and no
		// deleted shape.
		Assert.Equal(Tuple.Create(CommandState.Cancel, true), Enter(100.5));
		Assert.Equal(count, ShapeCount);
		Assert.Null(manager.ActiveCommand);
	}

	[Theory, MemberData(nameof(AddIns))]
	public void AnEmptyValueDoesNothing(Type addInType)
	{
		Start(addInType);
		int count = ShapeCount;
		Command command = manager.ActiveCommand;
		// An empty value is expected to keep the same command active, unchanged and silent.
		Assert.Equal(Tuple.Create(CommandState.Continue, false), Enter(null));
		Assert.Equal(count, ShapeCount);
		Assert.Same(command, manager.ActiveCommand);
	}

	[Theory, MemberData(nameof(AddIns))]
	public void ShutdownRemovesTheMacroAndTheCommand(Type addInType)
	{
		Start(addInType).OnShutdown();
		Assert.Empty(manager.MacroCommandNames);
		// ExecuteCommand indexes the command dictionary, so it throws only if shutdown removed the
		// command under this name.
		Assert.Throws<KeyNotFoundException>(() => manager.ExecuteCommand("RootPro.AddIn.CreanSmallShapeCommand"));
	}
}
