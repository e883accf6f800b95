/*
 * Holds one script command, filled in by Mia: its name, its ID, its parameter lines, its comment
 * line and its trailing line. Its properties recognise code folding regions by their parameters. A
 * first parameter of "TRUE" opens a region and "FALSE" closes one. An opening region whose second
 * parameter starts with "include " names a script to splice in. ParamCount supplies the fixed
 * number of parameter lines that Mia.Read takes for each command name. CompareTo orders tokens by
 * name.
 */
using System;

namespace MIAInclude
{
	class Token : IComparable
	{
		/// <summary>
		/// The command name line; it also selects ParamCount and decides sort order.
		/// </summary>
		public string Cmd;
		public string ID;
		public string Comment;
		public string Last;
		/// <summary>
		/// Null until a parameter block is read; normally ParamCount lines, but in parse-dump mode
		/// the ID line comes first.
		/// </summary>
		public string[] Params;

		public Token(string cmd)
		{
			this.Cmd = cmd;
		}

		public bool IsCodeFoldingRegion
		{
			get
			{
				return this.Cmd == "Code Folding Region";
			}
		}

		public bool IsCodeFoldingRegionEnd
		{
			get
			{
				// Requires Params to be set for region tokens, as Read does for any token that has
				// a parameter block.
				return this.IsCodeFoldingRegion && this.Params[0] == "FALSE";
			}
		}

		public bool IsInclude
		{
			get
			{
				// For example, Params {"TRUE", "include common.mia"} is an include, while {"TRUE",
				// "Setup"} is a plain region start.
				return this.IsCodeFoldingRegion && this.Params[0]=="TRUE" && this.Params[1].StartsWith("include ");
			}
		}

		public string IncludePath
		{
			get
			{
				if(!this.IsInclude) return null;
				// Substring(8) drops the eight characters of "include ", then Trim strips spaces,
				// so "include  sub\x.mia " gives "sub\x.mia".
				return this.Params[1].Substring(8).Trim();
			}
		}

		public int ParamCount
		{
			get
			{
				// The match is exact and case-sensitive on the full command name line.
				switch(this.Cmd)
				{
					case "Comment": return 1;
					case "Advertised File Type": return 7;
					case "Advertised Shortcut": return 9;
					case "Apply Changes": return 4;
					case "Apply Patch": return 1;
					case "Check Disk Space": return 4;
					case "Check File Version": return 5;
					case "Code Folding Region": return 2;
					case "Compiler Variable Else": return 0;
					case "Compiler Variable End": return 0;
					case "Compiler Variable If": return 4;
					case "Control IIS Site": return 2;
					case "Control Service": return 5;
					case "Convert Path": return 2;
					case "Copy/Move Local Files": return 6;
					case "Create File Type": return 7;
					case "Create Folder": return 1;
					case "Create IIS Site": return 15;
					case "Create ODBC DSN": return 4;
					case "Create Share": return 3;
					case "Create Shortcut": return 9;
					case "Create Virtual Folder": return 18;
					case "Define Component": return 3;
					case "Delete Files": return 4;
					case "Delete IIS Site": return 1;
					case "Delete Registry": return 4;
					case "Delete Share": return 1;
					case "Delete Virtual Folder": return 2;
					case "Display Dialog": return 6;
					case "Does File/Folder Exist": return 3;
					case "Edit INI File": return 6;
					case "Else": return 0;
					case "Else If": return 4;
					case "End": return 0;
					case "Extract 7Zip Archive": return 6;
					case "Extract Path": return 2;
					case "Find All Files": return 4;
					case "Generate Native Images": return 1;
					case "Get Component State": return 2;
					case "Get Environment": return 2;
					case "Get File Version": return 2;
					case "Get Folder Location": return 3;
					case "Get IIS Property": return 6;
					case "Get IIS Site Index": return 2;
					case "Get INI File Settings": return 4;
					case "Get System Settings": return 2;
					case "Get Temporary File": return 1;
					case "GoTo Label": return 1;
					case "Hide Dialog": return 0;
					case "If": return 4;
					case "Install Assembly": return 3;
					case "Install Files": return 12;
					case "Install ODBC Driver": return 6;
					case "Install Service": return 15;
					case "Is MSI Setup Installed": return 2;
					case "Label": return 1;
					case "Load Feature Selections": return 1;
					case "Mathematics": return 4;
					case "MessageBox": return 5;
					case "Parse String": return 7;
					case "Read from Text File": return 3;
					case "Read Registry": return 4;
					case "Reboot and Resume": return 0;
					case "Reboot Computer": return 0;
					case "Register Library": return 3;
					case "Replace String": return 5;
					case "Run Light Mode Setup": return 4;
					case "Run Program As": return 10;
					case "Run Program": return 5;
					case "Save Feature Selections": return 1;
					case "Set Access Control": return 16;
					case "Set Component Space": return 2;
					case "Set Component State": return 2;
					case "Set Environment": return 6;
					case "Set IIS Property": return 6;
					case "Set Variable": return 2;
					case "Terminate Install": return 0;
					case "Terminate Program": return 2;
					case "Terminate with Exit Code": return 1;
					case "Web Media Block": return 3;
					case "Wizard Loop": return 0;
					case "Write Registry": return 7;
					case "Write to Text File": return 4;
					case "Windows Installer": return 2;
					case ".NET Framework": return 2;
					case "(Un)Install MSI Setup": return 2;
					case "WriteLog": return 2;
					case "EditFile": return 2;
					case "Eval": return 2;
				}

				// An unlisted name gets a warning and a default of two lines, so Read takes
				// exactly two parameter lines after its ID.
				Console.WriteLine("Unknown cmd (plugin?): " + Cmd);
				return 2;
			}
		}

		#region IComparable Members

		public int CompareTo(object obj)
		{
			// Uses string.CompareTo, which compares by the current culture, not by ordinal.
			return this.Cmd.CompareTo(((Token)obj).Cmd);
		}
		#endregion



	}
}
