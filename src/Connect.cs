using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Extensibility;
using Microsoft.Office.Core;
using System.Windows.Forms;
using System.Text;

namespace ReplaceReflectorCode
{
	/// <summary>The object for implementing an Add-in.</summary>
	/// <seealso class='IDTExtensibility2' />
	[GuidAttribute("17FB7F09-0182-4EF2-A375-91D0E1ABEFF8"), ProgId("ReplaceReflectorCode.Connect")]
	
	public class Connect : IDTExtensibility2, IDTCommandTarget
	{
		/// <summary>
		/// Compared against Document.Language, so only C# editor windows reach the rewrite.
		/// </summary>
		const string _CSharp = "CSharp";
		_DTE m_dteApplication;
		
		_DTE applicationObject;
		AddIn addInInstance;

		/// <summary>Implements the constructor for the Add-in object.</summary>
		public Connect()
		{
		}

		/// <summary>Implements the OnConnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being loaded.</summary>
		/// <param term='application'>Root object of the host application.</param>
		/// <param term='connectMode'>Describes how the Add-in is being loaded.</param>
		/// <param term='addInInst'>Object representing this Add-in.</param>
		/// <seealso class='IDTExtensibility2' />

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
		{
			
			applicationObject = (_DTE)application;
			addInInstance = (AddIn)addInInst;
			m_dteApplication = (_DTE)application;

			// Runs only in the UI-setup load mode, so the command and its Code Window context-menu
			// button are registered once rather than on every load.
			if(connectMode == ext_ConnectMode.ext_cm_UISetup)
			{
				object []contextGUIDS = new object[] { };
				Commands commands = applicationObject.Commands;
			
			
				_CommandBars commandBars = applicationObject.CommandBars;
				try
				{
					Command command;
					command = commands.AddNamedCommand( addInInstance, 
						"ReplaceMethodWithProperty", "Replace the Method",
						"Replace the Method", true, 65, ref contextGUIDS,
						16);


					CommandBar codeWindow = commandBars["Code Window"];
					// Position 1 puts the button at the top of the code editor's context menu.
					command.AddControl(codeWindow, 1);
				}
				catch(Exception e)
				{
					// Registration errors are only shown; the add-in still loads without the menu
					// button.
					MessageBox.Show( "error : "+ e.Message);
					MessageBox.Show( e.StackTrace );
				}		
			}
		}

		/// <summary>Implements the OnDisconnection method of the IDTExtensibility2 interface. Receives notification that the Add-in is being unloaded.</summary>
		/// <param term='disconnectMode'>Describes how the Add-in is being unloaded.</param>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom)
		{
		}

		/// <summary>Implements the OnAddInsUpdate method of the IDTExtensibility2 interface. Receives notification when the collection of Add-ins has changed.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />		
		public void OnAddInsUpdate(ref Array custom)
		{
		}

		/// <summary>Implements the OnStartupComplete method of the IDTExtensibility2 interface. Receives notification that the host application has completed loading.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnStartupComplete(ref Array custom)
		{
		}

		/// <summary>Implements the OnBeginShutdown method of the IDTExtensibility2 interface. Receives notification that the host application is being unloaded.</summary>
		/// <param term='custom'>Array of parameters that are host application specific.</param>
		/// <seealso class='IDTExtensibility2' />
		public void OnBeginShutdown(ref Array custom)
		{
		}
		
		/// <summary>Implements the QueryStatus method of the IDTCommandTarget interface. This is called when the command's availability is updated</summary>
		/// <param term='commandName'>The name of the command to determine state for.</param>
		/// <param term='neededText'>Text that is needed for the command.</param>
		/// <param term='status'>The state of the command in the user interface.</param>
		/// <param term='commandText'>Text requested by the neededText parameter.</param>
		/// <seealso class='Exec' />
		public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
		{
			if(commandName == "ReplaceReflectorCode.Connect.ReplaceMethodWithProperty")
			status = vsCommandStatus.vsCommandStatusSupported|vsCommandStatus.vsCommandStatusEnabled;
			status = vsCommandStatus.vsCommandStatusSupported|vsCommandStatus.vsCommandStatusEnabled;
		}

		/// <summary>Implements the Exec method of the IDTCommandTarget interface. This is called when the command is invoked.</summary>
		/// <param term='commandName'>The name of the command to execute.</param>
		/// <param term='executeOption'>Describes how the command should be run.</param>
		/// <param term='varIn'>Parameters passed from the caller to the command handler.</param>
		/// <param term='varOut'>Parameters passed from the command handler to the caller.</param>
		/// <param term='handled'>Informs the caller if the command was handled or not.</param>
		/// <seealso class='Exec' />
		
		public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
		{
			// Only the default execute option runs the rewrite; any other option leaves handled
			// false.
			handled = false;
			if(executeOption == vsCommandExecOption.vsCommandExecOptionDoDefault)
			{
				Execute(m_dteApplication);
				handled = true;
				return;
			}
		}
		/// <summary>
		/// Matches the prefix anywhere in the header line, so a name that merely contains "get_" or
		/// "set_" is treated as an accessor too.
		/// </summary>
		private bool IsProperty(string signature)
		{
			if(signature.IndexOf("get_") >=0 || signature.IndexOf("set_") >=0)
				return true;
			return false;
		}
		
		private bool IsEvent(string signature)
		{
			if(signature.IndexOf("add_") >=0 || signature.IndexOf("remove_") >=0)
				return true;
			return false;
		}
		/// <summary>
		/// Body indent is three columns past the header's column; a header at column 9 gives 12
		/// spaces.
		/// </summary>
		private string GetIndent(int columnLength)
		{
			return new string(' ', (columnLength + 3));
		}
		private void ReplaceFunctionWithProperty(TextSelection ts, CodeFunction codeFunction)
		{
			int i = 0;
			int column;
			StringBuilder sb = new StringBuilder();
			
			EditPoint point = codeFunction.GetStartPoint(vsCMPart.vsCMPartHeader).CreateEditPoint();
			i = point.Line;
			// The end line is exclusive, so this reads only the header line, and i moves on to the
			// following line.
			string oldText = point.GetLines(i,i = i+1);
			// DisplayColumn is 1-based, which is why closing lines below use column - 1 spaces to line
			// up with the header.
			column = point.DisplayColumn;
			
			if(IsProperty(oldText))
			{
				string accessor = "get";
				if(oldText.IndexOf("set_") >=0)
				{
					// Turns a header such as "public void set_Count(int value)" into "public int Count",
					// the type taken from the parameter, with a set accessor.
					accessor = "set";
					int open = oldText.IndexOf("("), close = oldText.IndexOf(")", open);
					string type = oldText.Substring(open + 1, oldText.LastIndexOf(" ", close) - open - 1);
					oldText = oldText.Remove(open, close - open + 1).Replace("void ", type + " ");
				}
				// Turns a header such as "public int get_Count()" into "public int Count".
				oldText = oldText.Replace("get_", "");
				oldText = oldText.Replace("set_", "");
				oldText = oldText.Replace("()","");
				sb.Append(oldText + Environment.NewLine);
				// The line after the header is copied as is and is expected to be the opening
				// brace.
				oldText = point.GetLines(i,i = i+1);
				sb.Append(oldText + Environment.NewLine);
				sb.Append(GetIndent(column) + accessor + Environment.NewLine);
				sb.Append(GetIndent(column) + "{" + Environment.NewLine);
				// Stops before the end line, so the method's own closing brace is dropped and
				// replaced by the accessor and property braces appended below.
				for(;i<codeFunction.EndPoint.Line;i++)
				{
					oldText = point.GetLines(i,i+1);
					sb.Append(oldText + Environment.NewLine);
					System.Diagnostics.Debug.WriteLine(oldText);
				}
				sb.Append(GetIndent(column) + "}" + Environment.NewLine);
				sb.Append(new string(' ', column -1) + "}" + Environment.NewLine);
				
			}
			else if(IsEvent(oldText))
			{
				int index;
				// 4 and 7 are the lengths of "add_" and "remove_", so index lands on the first
				// character of the event name.
				if((index = oldText.IndexOf("add_")) >=0)
					index +=4;
				else
				{
					index = oldText.IndexOf("remove_");
					index +=7;
				}
				// With "void add_Click(EventHandler value)" this gives eventName "Click" and eventType
				// "EventHandler". A missing "(" or a missing space after the type makes Substring
				// throw, which reaches the message box in Execute.
				int end = oldText.IndexOf("(",index);
				string eventName = oldText.Substring(index,end-index);
				index = end + 1;
				end = oldText.IndexOf(" ",index);
				string eventType;
				eventType = oldText.Substring(index, end - index);
				// Needs column of at least 3, otherwise the string constructor throws on a negative
				// count.
				sb.Append(new string(' ', column - 3) + "public event ");
				sb.Append(eventType);
				sb.Append(" ");
				sb.Append(eventName);
				sb.Append(";");				
			}
			else
			{
				MessageBox.Show("Nothing to change!");
				return ;
			}
			// Passing true keeps the text on the clipboard after Visual Studio exits.
			Clipboard.SetDataObject(sb.ToString(), true);
			point.LineUp(1);
			point.Insert(sb.ToString());
			point = codeFunction.EndPoint.CreateEditPoint();
			point.Insert(Environment.NewLine);
			point.Insert(new string(' ', column - 1) + "*/");
			point = codeFunction.StartPoint.CreateEditPoint();
			point.Insert(Environment.NewLine);
			point.LineUp(1);
			point.Insert(new string(' ', column - 1) + "/*");
			System.Diagnostics.Debug.WriteLine("Copied");
		}
		private void ReplaceWithEvent(TextSelection ts, CodeFunction codeFunction)
		{	
		}
		public void Execute(_DTE application)
		{
			if(application.ActiveWindow.Type != vsWindowType.vsWindowTypeDocument)
				return;
			if(application.ActiveWindow.Document.Language != _CSharp)
				return ;

			TextSelection ts = application.ActiveWindow.Selection as TextSelection;

			// Picks the function enclosing the caret; whether it becomes a property or an event
			// depends on the prefixes in its header.
			CodeElement codeElement = ts.ActivePoint.get_CodeElement( vsCMElement.vsCMElementFunction);
			try
			{
				switch(codeElement.Kind)
				{
					case vsCMElement.vsCMElementProperty:
						break;
					case vsCMElement.vsCMElementFunction:
						ReplaceFunctionWithProperty(ts, (CodeFunction)codeElement);
						break;
					case vsCMElement.vsCMElementVariable:
					default :
						break;
				}
			}
			catch(Exception e)
			{
				// Any exception thrown by the rewrite, including bad header parsing, ends up here
				// and leaves the text partly edited or untouched.
				MessageBox.Show( e.Message + "\r\n\t\t\t\t\tPlease exit all instances of Visual Studio","Something",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}	
	}
}
