using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using EnvDTE;
using Extensibility;
using Xunit;

namespace ReplaceReflectorCode.Tests
{
	/// <summary>
	/// Each job as the host runs it: the stand-in host holds example/Sample.cs, the add-in is loaded
	/// with its own ProgID and its command is run on the caret's line.
	/// </summary>
	public class ConnectTests
	{
		/// <summary>
		/// The generated ProgID "ReplaceReflectorCode.Connect", then ".", then the command name, as
		/// AddNamedCommand builds it when Load passes that ProgID.
		/// </summary>
		const string Name = "ReplaceReflectorCode.Connect.ReplaceMethodWithProperty";
		const vsCommandExecOption DoDefault = vsCommandExecOption.vsCommandExecOptionDoDefault;
		/// <summary>
		/// Read once; each test gives a new host its own copy, so edits never carry over.
		/// </summary>
		static readonly string Sample = File.ReadAllText("Sample.cs");

		static Connect Load(_DTE host, ext_ConnectMode mode = ext_ConnectMode.ext_cm_UISetup)
		{
			Connect connect = new Connect();
			Array custom = null;
			connect.OnConnection(host, mode, new AddIn { ProgID = Marshal.GenerateProgIdForType(typeof(Connect)) }, ref custom);
			return connect;
		}

		static bool Exec(Connect connect, vsCommandExecOption option = DoDefault)
		{
			object varIn = null, varOut = null;
			bool handled = false;
			connect.Exec(Name, option, ref varIn, ref varOut, ref handled);
			return handled;
		}

		/// <summary>
		/// Lines first to last inclusive, 1-based: Lines(host, 7, 20) gives fourteen lines.
		/// </summary>
		static string Lines(_DTE host, int first, int last) =>
			string.Join("\n", host.ActiveWindow.Document.Text.Split('\n').Skip(first - 1).Take(last - first + 1));

		/// <summary>Runs the action and gives the captions of the message boxes it showed, each closed as by OK.</summary>
		static List<string> Boxes(Action action)
		{
			List<string> captions = new List<string>();
			// A Forms timer ticks only while a message loop runs, such as a modal box's.
			using(Timer timer = new Timer { Interval = 100 })
			{
				timer.Tick += (sender, e) =>
				{
					// ToArray copies the list first, since closing a form removes it from
					// OpenForms.
					foreach(Form form in Application.OpenForms.Cast<Form>().ToArray())
					{
						captions.Add(form.Text);
						form.Close();
					}
				};
				timer.Start();
				action();
			}
			return captions;
		}

		[Fact]
		public void LoadRegistersTheCommandAtTheTopOfTheCodeWindowMenu()
		{
			_DTE host = new _DTE(Sample, "CSharp", 9);
			Load(host);
			Assert.Equal(Name, host.Commands.Single().Name);
			Assert.Equal("Replace the Method", host.CommandBars["Code Window"].Controls[0].Caption);
		}

		[Fact]
		public void LoadRegistersOnlyOnceInUISetupMode()
		{
			_DTE host = new _DTE(Sample, "CSharp", 9);
			// Startup mode registers nothing; only UISetup adds the command and its button.
			Load(host, ext_ConnectMode.ext_cm_Startup);
			Assert.Empty(host.Commands);
			Load(host);
			// The second registration fails in the host: the error and its stack trace are shown.
			Assert.Equal(2, Boxes(() => Load(host)).Count);
			Assert.Single(host.Commands);
			Assert.Single(host.CommandBars["Code Window"].Controls);
		}

		[Fact]
		public void QueryStatusIsSupportedAndEnabled()
		{
			vsCommandStatus status = 0;
			object text = null;
			new Connect().QueryStatus(Name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			Assert.Equal(vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled, status);
		}

		[Fact]
		public void ExecRewritesTheAccessorIntoAPropertyAndCommentsTheMethodOut()
		{
			_DTE host = new _DTE(Sample, "CSharp", 9);
			Assert.True(Exec(Load(host)));
			string property = "        public int Count\n        {\n            get\n            {\n            return this.count;\n            }\n        }\n";
			Assert.Equal(property + "\n        /*        \npublic int get_Count()\n        {\n            return this.count;\n        }\n        */", Lines(host, 7, 20));
			Assert.Equal(property, Clipboard.GetText());

			// A setter gets the parameter's type and a set accessor.
			Assert.True(Exec(Load(new _DTE(Sample, "CSharp", 24))));
			Assert.Equal(property.Replace("get", "set").Replace("return this.count", "this.count = value"), Clipboard.GetText());
		}

		[Fact]
		public void ExecRewritesTheEventMethodIntoAnEvent()
		{
			_DTE host = new _DTE(Sample, "CSharp", 14);
			Assert.True(Exec(Load(host)));
			Assert.Equal("        }\n      public event EventHandler Click;\n        /*        \npublic void add_Click(EventHandler value)", Lines(host, 11, 14));
			Assert.Equal("        }\n        */\n", Lines(host, 17, 19));
		}

		[Fact]
		public void ExecLeavesTheTextAsItWasWhenThereIsNothingToRewrite()
		{
			Assert.Equal(new[] { "" }, Unchanged("CSharp", 19, DoDefault));
			// Line 5 is in no function: the rewrite fails and shows the error box.
			Assert.Equal(new[] { "Something" }, Unchanged("CSharp", 5, DoDefault));
			Assert.Empty(Unchanged("Text", 9, DoDefault));
			Assert.Empty(Unchanged("CSharp", 9, vsCommandExecOption.vsCommandExecOptionShowHelp));
		}

		static List<string> Unchanged(string language, int line, vsCommandExecOption option)
		{
			_DTE host = new _DTE(Sample, language, line);
			Connect connect = Load(host);
			bool handled = false;
			List<string> boxes = Boxes(() => handled = Exec(connect, option));
			// Exec reports handled exactly when the option is DoDefault, even when nothing is
			// rewritten.
			Assert.Equal(option == DoDefault, handled);
			Assert.Equal(Sample, host.ActiveWindow.Document.Text);
			return boxes;
		}

		[Fact]
		public void ReplaceContentShowsTheGivenText()
		{
			using(ReplaceContent window = new ReplaceContent("public int Count"))
				Assert.Equal("public int Count", window.Controls.OfType<TextBox>().Single().Text);
		}
	}
}
