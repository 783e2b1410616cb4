using System;
using System.IO;
using System.Runtime.InteropServices;
using EnvDTE;
using Extensibility;
using ReplaceReflectorCode;

namespace Example
{
	/// <summary>
	/// Does the host's part: opens FILE with the caret on LINE, loads the add-in in UI-setup mode and
	/// clicks its button in the code editor's context menu, then prints the document as it is left.
	/// </summary>
	class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			_DTE host = new _DTE(File.ReadAllText(args[0]), args[0].EndsWith(".cs") ? "CSharp" : "Text", int.Parse(args[1]));
			Connect connect = new Connect();
			Array custom = null;
			connect.OnConnection(host, ext_ConnectMode.ext_cm_UISetup, new AddIn { ProgID = Marshal.GenerateProgIdForType(typeof(Connect)) }, ref custom);
			string name = host.Commands[0].Name;
			Console.Error.WriteLine("command: " + name);
			Console.Error.WriteLine("button: " + host.CommandBars["Code Window"].Controls[0].Caption);

			vsCommandStatus status = 0;
			object text = null, varIn = null, varOut = null;
			connect.QueryStatus(name, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref text);
			Console.Error.WriteLine("status: " + status);
			if((status & vsCommandStatus.vsCommandStatusEnabled) != 0)
			{
				bool handled = false;
				connect.Exec(name, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
				Console.Error.WriteLine("handled: " + handled);
			}
			Console.Write(host.ActiveWindow.Document.Text);
		}
	}
}
