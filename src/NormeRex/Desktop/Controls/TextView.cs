/*
 * Hosts an AvalonEdit editor that shows either text set through the Text property or the first
 * lines of a file named by FilePath. Setting FilePath reads at most 5000 lines into the editor,
 * makes it read-only and records whether the cap was hit; vertical scrolling then shows or hides a
 * warning panel from that flag. OnEditorTextChanged copies editor text back into Text unless a
 * TextChangeSuppression scope is open, and programmatic loads open one so the two never feed each
 * other. ShowAllCharacters, DataFontFamily and IsReadOnly are pushed straight onto the editor or
 * its shared options.
 */
using System.Linq;
using System.Text;
using System;
using System.Windows;
using System.Windows.Controls;
using ICSharpCode.AvalonEdit;
using ICSharpCode.AvalonEdit.Document;
using NormeRex.Desktop.Tools;
using System.IO;

namespace NormeRex.Desktop.Controls
{
	/// <summary>
	/// A text viewer.
	/// </summary>
	public partial class TextView
	{
		/// <summary>
		/// A file with exactly this many lines is also reported as large, because ReadFilePath only
		/// compares the count read.
		/// </summary>
		private const int MaxLinesToRead = 5000;
		private ScrollViewer _scrollViewer;
		private bool _isFileLarge;

		public static readonly DependencyProperty ShowAllCharactersProperty =
		DependencyProperty.Register("ShowAllCharacters",
			typeof (bool),
			typeof (TextView),
			new PropertyMetadata(false,OnShowAllCharactersChanged)
		);

		public TextView()
		{
			InitializeComponent();

			editor.Document = new TextDocument();
			editor.Options = Options;
			// The property initializer starts this at true, so text changes raised during
			// InitializeComponent and the document swap are ignored; only from here on do editor
			// edits reach Text.
			IsTextChangedSuppressed = false;
		}

		private static void OnShowAllCharactersChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
		{
			((TextView)d).ToggleAllCharacters((bool) args.NewValue);
		}
		private void ToggleAllCharacters(bool isAllCharactersVisible)
		{
			// One flag drives spaces, tabs and line ends together, on the same options object the
			// constructor handed to the editor.
			Options.ShowSpaces = Options.ShowTabs = Options.ShowEndOfLine = isAllCharactersVisible;
		}

		public bool ShowAllCharacters
		{
			get { return (bool)GetValue(ShowAllCharactersProperty); }
			set { SetValue(ShowAllCharactersProperty, value); }
		}


		/// <summary>
		/// The callback skips a null font, so clearing this value leaves the editor on its last
		/// font.
		/// </summary>
		public static readonly DependencyProperty DataFontFamilyProperty =
		DependencyProperty.Register("FontFamily",
									typeof(System.Windows.Media.FontFamily),
									typeof(TextView),
									new PropertyMetadata(null, OnFontFamilyPropertyChanged)
		);

		private static void OnFontFamilyPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
		{
			var textView = dependencyObject as TextView;
			var fontFamily = args.NewValue as System.Windows.Media.FontFamily;
			
			if (textView != null && fontFamily != null)
			{
				textView.editor.FontFamily = fontFamily;
			}
		}

		public System.Windows.Media.FontFamily DataFontFamily
		{
			get { return (System.Windows.Media.FontFamily)GetValue(DataFontFamilyProperty); }
			set { SetValue(DataFontFamilyProperty, value); }
		}

		private ScrollViewer ScrollViewer 
		{
			get => _scrollViewer;
			set => _scrollViewer = value;
		}

		private bool IsFileLarge
		{
			get => _isFileLarge;
			set => _isFileLarge = value;
		}


		public static readonly DependencyProperty FilePathProperty =
			DependencyProperty.Register("FilePath",
				typeof (string),
				typeof (TextView),
				new PropertyMetadata(null, OnFilePathPropertyChanged)
			);

		public string FilePath
		{
			get { return (string)GetValue(FilePathProperty); }
			set { SetValue(FilePathProperty, value); }
		}

		private static void OnFilePathPropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			var textView = o as TextView;
			var filePath = (string) args.NewValue;
			if (textView == null)
				return;

			// A null or missing path is ignored by LoadFileContents, so the previous content
			// stays.
			textView.LoadFileContents(filePath);

		}

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text",
				typeof (string),
				typeof (TextView),
				new PropertyMetadata(null, TextChangedCallback)
			);

		private static void TextChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			var textView = o as TextView;
			var text = (string) args.NewValue;
			if (textView == null)
				return;

			textView.TextChanged(text);

		}
		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}


		public static readonly DependencyProperty IsReadOnlyProperty =
			DependencyProperty.Register("IsReadOnly",
				typeof (bool),
				typeof (TextView),
				new PropertyMetadata(false, IsReadOnlyChangedCallback)
			);

		private static void IsReadOnlyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			var view = o as TextView;
			if (view == null)
				return;

			var isReadOnly = (bool) args.NewValue;
			view.editor.IsReadOnly = isReadOnly; 
		}

		public bool IsReadOnly
		{
			get { return (bool)GetValue(IsReadOnlyProperty); }
			set { SetValue(IsReadOnlyProperty, value); }
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			SetupScrollViewer();
		}

		private void SetupScrollViewer()
		{
			// Detach from the previous viewer first, so a re-applied template neither doubles the
			// handler nor keeps an old viewer alive.
			if (ScrollViewer != null) ScrollViewer.ScrollChanged -= OnScrollChanged;

			editor.ScrollToHome();

			ScrollViewer = FindScrollViewer();
			
			if (ScrollViewer != null) ScrollViewer.ScrollChanged += OnScrollChanged;
		}

		private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			// Horizontal scrolling alone never changes the warning.
			if (e.VerticalChange != 0) ToggleBigFileWarning();
		}

		private ScrollViewer FindScrollViewer()
		{
			return editor.FindVisualTreeElements<ScrollViewer>().FirstOrDefault();
		}

		private bool IsTextChangedSuppressed { get; set; } = true;

		private readonly TextEditorOptions Options = new TextEditorOptions();

		private void LoadFileContents(string filePath)
		{
			// For a missing file, neither the content nor IsFileLarge changes.
			if (!File.Exists(filePath)) return;

			using (new TextChangeSuppression(this))
			{
				// Inside the suppression scope, the loaded text does not flow back into the Text
				// property.
				editor.Text = GetTextFromFile(filePath, out var isLimited);
				// Sets the editor directly, so the IsReadOnly property can still read false after
				// a load.
				editor.IsReadOnly = true;
				IsFileLarge = isLimited;
			}
		}

		private void ToggleBigFileWarning()
		{
			notificationPanel.Visibility = IsFileLarge
				? Visibility.Visible
				: Visibility.Collapsed;
		}

		private static string GetTextFromFile(string filePath, out bool isLimited)
		{
			isLimited = false;
			try
			{
				return ReadFilePath(filePath, out isLimited);
			}
			catch (Exception)
			{
				// Any read failure turns into this message as the shown content, with isLimited
				// left false.
				return "Unable to read the file contents. The file might be damaged, inaccessible or protected from reading.";
			}
		}

		private static string ReadFilePath(string filePath, out bool isLimited)
		{
			var builder = new StringBuilder();
			var i = 0;
			foreach (var readLine in File.ReadLines(filePath).Take(MaxLinesToRead))
			{
				builder.AppendLine(readLine);
				i++;
			}
			// Take stops at the cap: 4999 lines gives false, while 5000 or 9000 lines both give
			// true.
			isLimited = i == MaxLinesToRead;
			return builder.ToString();
		}

		private void TextChanged(string text)
		{
			using (new TextChangeSuppression(this))
			{
				// A null Text shows an empty document.
				editor.Document.Text = text ?? string.Empty;
			}
		}

		private void OnEditorTextChanged(object sender, EventArgs e)
		{
			if (IsTextChangedSuppressed)
				return;

			Text = editor.Text;
		}

		private class TextChangeSuppression : IDisposable
		{
			private readonly TextView _host;

			public TextChangeSuppression(TextView host)
			{
				_host = host;
				Host.IsTextChangedSuppressed = true;
			}

			private TextView Host => _host;

			/// <summary>
			/// Resets to false rather than restoring an earlier value, so an inner scope ends
			/// suppression for an outer one.
			/// </summary>
			public void Dispose()
			{
				Host.IsTextChangedSuppressed = false;
			}
		}
	}
}
