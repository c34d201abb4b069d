/*
 * Runs read and write requests from the terminal against the selected drive axis. Each request is
 * a Command object that also carries the outcome, so Execute fills result, errorMessage and
 * readValue instead of returning a value. The checks run in a fixed order: axis disabled,
 * connection, lookup by name, read-only mode, parsing, validation, and finally the read or write.
 */
using Valrolor.DriveManager.Model;
using Valrolor.DriveManager.Resources;
using Valrolor.IO;
using Valrolor.IO.CANopen;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Xceed.Wpf.Toolkit;
using MessageBox = Xceed.Wpf.Toolkit.MessageBox;

namespace Valrolor.DriveManager.ViewModel
{
	/// <summary>
	/// The caller fills type, name and arg0. Execute fills result, errorMessage and readValue, and
	/// error texts begin with "**** ".
	/// </summary>
	public class Command
	{
		public CommandType type;		
		public String name;
		public String arg0;

		public bool result;
		public String errorMessage;
		public object readValue;
	}



	public class TerminalViewModel : AbstractViewModel
	{
        private static readonly ILog log = LogManager.GetLogger(typeof(TerminalViewModel));
        private List<DriveAxis> axisList;
		private DriveAxis selectedAxis;

		public List<DriveAxis> AxisList
		{
			get => axisList; 
		}
		/// <summary>
		/// Setting this also assigns dataService.Axis, so Execute always works on whichever axis is
		/// currently selected.
		/// </summary>
		public DriveAxis SelectedAxis 
		{ 
			get => selectedAxis;
			set
			{
				selectedAxis = value;
				dataService.Axis = selectedAxis;
				OnPropertyChanged("SelectedAxis");
			}
		}

		/// <summary>
		/// Selects the first axis when the list is not empty. An empty list leaves the selection
		/// null.
		/// </summary>
		public TerminalViewModel(List<DriveAxis> axisList)
		{
			this.axisList = axisList;
			if(axisList.Count > 0)
				SelectedAxis = axisList[0];
        }

		/// <summary>
		/// Command to read or write a parameter's value.
		/// </summary>
		private DelegateCommand<Command> terminalCommand;
		public ICommand TerminalCommand
		{
			get
			{
				if (terminalCommand == null)
					terminalCommand = new DelegateCommand<Command>(Execute);
				return terminalCommand;
			}
		}

		/// <summary>
		/// Before calling this method the user must check if the axis 
		/// does not have its internal communication disabled 
		/// use for this dataService.Axis.IsDisabled property
		/// </summary>
		/// <param name="command">request to execute</param>
		private void Execute(Command command)
		{
			
			if (!dataService.Axis.IsDisabled)
			{
				if (connectionManager.IsConnected==true)
				{ 
					// Starts the command as failed; only a successful write or a non-null read
					// sets it to true.
					command.result = false;
					ODEntry odEntry = dataService.GetODEntry(command.name);
					// A missing entry records a message but does not return. A write is then
					// skipped because odEntry is null, while a read still goes ahead.
					if (odEntry == null)
					{
						string errorMessage = "Object " + command.name + " not found";
						command.errorMessage = "**** " + errorMessage;
					}
					// The read-only check comes after the lookup, so for a write its message
					// replaces any not-found message.
					if (IsReadOnlydMode && command.type == CommandType.WRITE_COMMAND)
					{
						string errorMessage = "Write Failed! Read Only Mode is Active...";
						command.errorMessage = "**** " + errorMessage;
						return;
					}
					if (command.type == CommandType.WRITE_COMMAND)
					{
						if (odEntry != null)
						{
							// Parses arg0 into a clone, so a rejected value never changes the
							// entry that was looked up.
							ODEntry newOdEntry = (ODEntry)odEntry.Clone();
							try
							{
								newOdEntry.setStringValue(command.arg0);
							}
							catch
							{
								string errorMessage = "Invalid value '" + command.arg0 + "' for parameter " + command.name;
								command.errorMessage = "**** " + errorMessage;
								log.Error(errorMessage);
								return;
							}
							string errorValidMessage = "";
							if (!dataService.IsValidValue(command.name, newOdEntry.getValue(), out errorValidMessage))
							{
								command.errorMessage = "**** " + errorValidMessage;
								return;
							}
							command.result = dataService.Write(command.name, newOdEntry.getValue());
							if (!command.result)
							{
								string errorMessage = "Cannot set value " + command.arg0 + " for parameter " + command.name;
								command.errorMessage = "**** " + errorMessage;
								return;
							}
						}
					}
					else
					{
						// A null read leaves result false. errorMessage is set only if the lookup
						// also failed.
						command.readValue = dataService.ReadUpdated(command.name);
						if (command.readValue != null)
						{
							command.result = true;
							return;
						}
					}

				}
				else
				{
					// On a lost connection, only a dialog is shown and the command's fields are
					// left as they were.
					MessageBox.Show(Application.Current.MainWindow, UIStrings.DlgShowLostConnectionTerminal, UIStrings.DlgError, MessageBoxButton.OK, MessageBoxImage.Error);
					return;
				}

			}
			else {
				command.errorMessage= "**** Current axis is disabled!";
				return;
			}
		}
    }
}
