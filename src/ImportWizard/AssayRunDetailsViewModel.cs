using System;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Core;
using NormeRex.PlugIns.Desktop;

namespace ImportWizard
{
	/// <summary>
	/// Lets the user read the run details of an assay as XML, edit them and apply them again.
	/// </summary>
	internal class AssayRunDetailsViewModel : ViewModelBase
	{
		/// <summary>
		/// The <see cref="AssayProtocolDataHub" /> that the run details are read from and applied to.
		/// </summary>
		private readonly AssayProtocolDataHub _dataHub;

		/// <summary>
		/// The MessageBoxManager that we will use to display messages
		/// </summary>
		private readonly IMessageBoxManager _messageBoxManager;
		/// <summary>
		/// The <see cref="_xmlText" /> field holds the DetailsXml property value.
		/// </summary>
		private string _xmlText;

		private RelayCommand _getCommand;
		private RelayCommand _setCommand;

		/// <summary>
		/// Initializes a new instance of the <see cref="AssayRunDetailsViewModel" /> class.
		/// </summary>
		public AssayRunDetailsViewModel(AssayProtocolDataHub dataHub, IMessageBoxManager messageBoxManager)
		{
			if (dataHub == null)
				throw new ArgumentNullException(nameof(dataHub));
			_dataHub = dataHub;

			_messageBoxManager = messageBoxManager ?? throw new ArgumentNullException(nameof(messageBoxManager));

			// The second argument of RelayCommand is keepTargetAlive; false means the command
			// holds the Get and Set delegates only weakly, so the view model must stay referenced
			// elsewhere or the commands stop running.
			GetCommand = new RelayCommand(Get, false);
			SetCommand = new RelayCommand(Set, false);
		}

		private AssayProtocolDataHub DataHub => _dataHub;
		private IMessageBoxManager MessageBoxManager => _messageBoxManager;

		public string DetailsXml
		{
			get { return _xmlText; }
			set
			{
				// Setting the same text again raises no PropertyChanged, so bindings do not loop
				// or redraw for nothing.
				if (string.Equals(_xmlText, value)) return;
				_xmlText = value;
				RaisePropertyChanged(nameof(DetailsXml));
			}
		}

		public RelayCommand GetCommand
		{
			get
			{
				return _getCommand;
			}

			private set
			{
				_getCommand = value;
			}
		}

		public RelayCommand SetCommand
		{
			get
			{
				return _setCommand;
			}

			private set
			{
				_setCommand = value;
			}
		}

		private void Set()
		{
			try
			{
				// Any failure to read the XML, including null or malformed text, lands in the
				// general catch below rather than escaping the command.
				var details = ModelSerializer.DeserializeString<AssayRunDetails>(DetailsXml);
				DataHub.ApplyRunDetails(details, false);
			}
			catch (AssayDataInvalidException invalidException)
			{
				// Invalid run details get their own message with only the outer message; other
				// exceptions list the whole inner-exception chain.
				var result = MessageBoxManager.Show("When applying the AssayRunDetails, the following exception occurred:\n" + invalidException.Message);
			}
			catch (Exception ex)
			{
				var errors = "";
				// Walks the InnerException chain so a serializer error also shows its root cause,
				// one " - message" line per level, outermost first.
				while (ex != null)
				{
					errors += " - " + ex.Message + "\n";
					ex = ex.InnerException;
				}

				var result = MessageBoxManager.Show(errors);
			}
		}

		private void Get()
		{
			// Overwrites any unsaved edits in the text with the current run details.
			DetailsXml = ModelSerializer.SerializeToString<AssayRunDetails>(DataHub.GetRunDetails());
		}
	}
}
