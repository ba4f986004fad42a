// Stand-in for RootPro CAD's add-in API (commands): the host program can't be had here and is not rebuilt.
// It holds only the members that the add-ins call, and the host's side that example/ and the tests drive.
using System;
using System.Collections.Generic;

namespace RootPro.RootProCAD.Command
{
	public delegate void MacroCommandCallback();

	public delegate void CommandBeginEventHandler(object sender, CommandBeginEventArgs e);

	public delegate void CommandParameterChangedEventHandler(object sender, CommandParameterChangedEventArgs e);

	public enum ParameterItemType { Double }

	public enum ParameterValueSaveMode { No, Session }

	public enum CommandState { Continue, Finish, Cancel }

	public class CommandBeginEventArgs : EventArgs
	{
	}

	public class CommandParameterChangedEventArgs : EventArgs
	{
		public CommandParameterChangedEventArgs(int parameterID)
		{
			ParameterID = parameterID;
		}

		public int ParameterID { get; }

		public CommandState CommandState { get; set; } = CommandState.Continue;
	}

	public class ParameterItem
	{
		public int ID { get; set; }

		public string Name { get; set; }

		public string Description { get; set; }
	}

	public class DoubleParameterItem : ParameterItem
	{
		public ParameterValueSaveMode ValueSaveMode { get; set; }

		public bool IsEmpty { get; set; } = true;

		public double Value { get; set; }
	}

	// Each group holds one parameter item of its type, ID and name.
	public class ParameterGroupCollection : List<ParameterItem>
	{
		public void Add(ParameterItemType type, int id, string name)
		{
			Add(new DoubleParameterItem { ID = id, Name = name });
		}
	}

	public class Command
	{
		private readonly CommandManager manager;

		internal Command(CommandManager manager)
		{
			this.manager = manager;
		}

		public ParameterGroupCollection ParameterGroups { get; } = new ParameterGroupCollection();

		public event CommandBeginEventHandler Begin;

		public event EventHandler End;

		public event CommandParameterChangedEventHandler ParameterChanged;

		public ParameterItem GetParameterItemByID(int id)
		{
			return ParameterGroups.Find(item => item.ID == id);
		}

		internal void Start()
		{
			manager.ActiveCommand = this;
			Begin?.Invoke(this, new CommandBeginEventArgs());
		}

		// For the host: takes a value, or an empty value (null), into a parameter item.
		public void EnterValue(int id, double? value)
		{
			DoubleParameterItem item = (DoubleParameterItem)GetParameterItemByID(id);
			item.IsEmpty = !value.HasValue;
			item.Value = value.GetValueOrDefault();
			CommandParameterChangedEventArgs e = new CommandParameterChangedEventArgs(id);
			ParameterChanged?.Invoke(this, e);
			if (e.CommandState != CommandState.Continue)
			{
				Cancel();
			}
		}

		// For the host: ends the command, as Esc does.
		public void Cancel()
		{
			manager.ActiveCommand = null;
			End?.Invoke(this, EventArgs.Empty);
		}
	}

	public class CommandManager
	{
		private readonly Dictionary<string, MacroCommandCallback> macroCommands = new Dictionary<string, MacroCommandCallback>();

		private readonly Dictionary<string, Command> commands = new Dictionary<string, Command>();

		public void AddMacroCommand(string name, MacroCommandCallback callback)
		{
			macroCommands.Add(name, callback);
		}

		public void RemoveMacroCommand(MacroCommandCallback callback)
		{
			foreach (KeyValuePair<string, MacroCommandCallback> pair in macroCommands)
			{
				if (pair.Value.Equals(callback))
				{
					macroCommands.Remove(pair.Key);
					return;
				}
			}
		}

		public Command AddCommand(string name, string displayName)
		{
			Command command = new Command(this);
			commands.Add(name, command);
			return command;
		}

		public void RemoveCommand(string name)
		{
			commands.Remove(name);
		}

		public void ExecuteCommand(string name)
		{
			commands[name].Start();
		}

		// For the host.
		public IEnumerable<string> MacroCommandNames => macroCommands.Keys;

		public void RunMacroCommand(string name)
		{
			macroCommands[name]();
		}

		public Command ActiveCommand { get; internal set; }
	}
}
