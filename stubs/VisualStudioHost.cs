// A plain stand-in for the Visual Studio automation types (EnvDTE, Extensibility, Microsoft.Office.Core)
// that the add-in calls, with those members only; it is not the real host. The document is plain text
// whose points are offsets that move along when text is inserted before them.
using System;
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace Extensibility
{
	public enum ext_ConnectMode
	{
		ext_cm_Startup,
		ext_cm_UISetup
	}

	public enum ext_DisconnectMode
	{
	}

	public interface IDTExtensibility2
	{
		void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}

namespace Microsoft.Office.Core
{
	/// <summary>The host's command bars; a new set holds the code editor's context menu, "Code Window".</summary>
	public class _CommandBars
	{
		readonly Dictionary<string, CommandBar> bars = new Dictionary<string, CommandBar> { { "Code Window", new CommandBar() } };

		/// <summary>Throws KeyNotFoundException when there is no bar of that name.</summary>
		public CommandBar this[string name] => bars[name];
	}

	public class CommandBar
	{
		public List<CommandBarControl> Controls { get; } = new List<CommandBarControl>();
	}

	public class CommandBarControl
	{
		public string Caption { get; set; }
	}
}

namespace EnvDTE
{
	[Flags]
	public enum vsCommandStatus
	{
		vsCommandStatusSupported = 1,
		vsCommandStatusEnabled = 2
	}

	public enum vsCommandStatusTextWanted
	{
		vsCommandStatusTextWantedNone
	}

	public enum vsCommandExecOption
	{
		vsCommandExecOptionDoDefault,
		vsCommandExecOptionShowHelp
	}

	public enum vsWindowType
	{
		vsWindowTypeDocument
	}

	public enum vsCMElement
	{
		vsCMElementFunction,
		vsCMElementProperty,
		vsCMElementVariable
	}

	public enum vsCMPart
	{
		vsCMPartHeader
	}

	public interface IDTCommandTarget
	{
		void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText);
		void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled);
	}

	public class AddIn
	{
		public string ProgID { get; set; }
	}

	/// <summary>The host with one document window open: the text, its language and the caret's line.</summary>
	public class _DTE
	{
		public _DTE(string text, string language, int caretLine)
		{
			ActiveWindow = new Window(new Document { Text = text, Language = language }, caretLine);
		}

		public Commands Commands { get; } = new Commands();
		public _CommandBars CommandBars { get; } = new _CommandBars();
		public Window ActiveWindow { get; }
	}

	public class Commands : List<Command>
	{
		/// <summary>Adds the command addIn.ProgID + "." + name; throws ArgumentException when that name is taken.</summary>
		public Command AddNamedCommand(AddIn addIn, string name, string buttonText, string tooltip, bool msoButton, int bitmap, ref object[] contextGUIDs, int disabledFlags)
		{
			name = addIn.ProgID + "." + name;
			if(Exists(command => command.Name == name))
				throw new ArgumentException("A command named " + name + " exists already.");
			Add(new Command { Name = name, ButtonText = buttonText });
			return this[Count - 1];
		}
	}

	public class Command
	{
		internal string ButtonText;

		public string Name { get; internal set; }

		/// <summary>Puts a control captioned with the button text at the 1-based position of the bar.</summary>
		public CommandBarControl AddControl(CommandBar owner, int position)
		{
			CommandBarControl control = new CommandBarControl { Caption = ButtonText };
			owner.Controls.Insert(position - 1, control);
			return control;
		}
	}

	public class Window
	{
		internal Window(Document document, int caretLine)
		{
			Document = document;
			Selection = new TextSelection { ActivePoint = new VirtualPoint(document, document.LineStart(caretLine)) };
		}

		public vsWindowType Type => vsWindowType.vsWindowTypeDocument;
		public Document Document { get; }
		public object Selection { get; }
	}

	public class Document
	{
		internal readonly List<TextPoint> Points = new List<TextPoint>();

		public string Language { get; internal set; }
		public string Text { get; internal set; }

		/// <summary>Offset of the first character of a 1-based line.</summary>
		internal int LineStart(int line)
		{
			int offset = 0;
			while(--line > 0)
				offset = Text.IndexOf('\n', offset) + 1;
			return offset;
		}

		internal int LineOf(int offset) => Text.Substring(0, offset).Split('\n').Length;

		/// <summary>Inserts the text and moves every point at or after the offset along with it.</summary>
		internal void Insert(int offset, string text)
		{
			Text = Text.Insert(offset, text);
			foreach(TextPoint point in Points)
				if(point.Offset >= offset)
					point.Offset += text.Length;
		}
	}

	public class TextSelection
	{
		public VirtualPoint ActivePoint { get; internal set; }
	}

	public class TextPoint
	{
		internal readonly Document Doc;
		internal int Offset;

		internal TextPoint(Document doc, int offset)
		{
			Doc = doc;
			Offset = offset;
			doc.Points.Add(this);
		}

		public int Line => Doc.LineOf(Offset);
		public int DisplayColumn => Offset - Doc.Text.Substring(0, Offset).LastIndexOf('\n');

		public EditPoint CreateEditPoint() => new EditPoint(Doc, Offset);
	}

	public class EditPoint : TextPoint
	{
		internal EditPoint(Document doc, int offset) : base(doc, offset)
		{
		}

		/// <summary>Lines start to end - 1, without the last line break.</summary>
		public string GetLines(int start, int end) => string.Join("\n", Doc.Text.Split('\n'), start - 1, end - start);

		/// <summary>Keeps the column, but goes no further than the end of the line it lands on.</summary>
		public void LineUp(int count)
		{
			int column = DisplayColumn, line = Line - count;
			Offset = Math.Min(Doc.LineStart(line) + column - 1, Doc.LineStart(line + 1) - 1);
		}

		public void Insert(string text) => Doc.Insert(Offset, text);
	}

	public class VirtualPoint : TextPoint
	{
		internal VirtualPoint(Document doc, int offset) : base(doc, offset)
		{
		}

		/// <summary>
		/// The innermost function around this point: a header line holding "(" whose next line starts
		/// with "{", up to the matching "}". Null when there is none.
		/// </summary>
		public CodeElement get_CodeElement(vsCMElement scope)
		{
			string text = Doc.Text;
			string[] lines = text.Split('\n');
			int header = -1, close = 0;
			for(int h = 1; h < lines.Length; h++)
			{
				if(lines[h - 1].IndexOf('(') < 0 || !lines[h].TrimStart().StartsWith("{"))
					continue;
				int end = text.IndexOf('{', Doc.LineStart(h + 1)), depth = 0;
				for(; end < text.Length; end++)
				{
					if(text[end] == '{')
						depth++;
					else if(text[end] == '}' && --depth == 0)
						break;
				}
				if(h <= Line && Line <= Doc.LineOf(end))
				{
					header = h;
					close = end;
				}
			}
			if(header < 0)
				return null;
			string headerLine = lines[header - 1];
			int start = Doc.LineStart(header) + headerLine.Length - headerLine.TrimStart().Length;
			return new CodeFunction(new TextPoint(Doc, start), new TextPoint(Doc, close + 1));
		}
	}

	public class CodeElement
	{
		public vsCMElement Kind { get; protected set; }
	}

	public class CodeFunction : CodeElement
	{
		internal CodeFunction(TextPoint start, TextPoint end)
		{
			Kind = vsCMElement.vsCMElementFunction;
			StartPoint = start;
			EndPoint = end;
		}

		public TextPoint StartPoint { get; }
		public TextPoint EndPoint { get; }

		public TextPoint GetStartPoint(vsCMPart part) => StartPoint;
	}
}
