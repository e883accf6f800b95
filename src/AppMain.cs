/*
 * Rewrites a script in place by expanding include regions. It reads the script given on the
 * command line through Mia and walks its tokens in order. Each code folding region whose label
 * starts with "include " is kept, and its old body is replaced by every token of the named script,
 * which is read from the main script's folder and given fresh IDs. The original file is then
 * copied to a ".incbak" backup and the rebuilt list is written over it. Any exception is reported
 * and gives exit code 1.
 */
using System;
using System.Collections;
using System.IO;

namespace MIAInclude
{
	class AppMain
	{
		[STAThread]
		static int Main(string[] args)
		{
			Console.WriteLine("MIAInclude 1.0 Beta (for InstallAware)");
			Console.WriteLine("DISCLAIMER: PLEASE MAKE BACKUPS! USE AT YOUR OWN RISK.");

			// Exactly one argument ending in ".mia" is required; anything else prints usage and
			// returns 1 without touching any file.
			if(args.Length != 1 || !args[0].EndsWith(".mia"))
			{
				Console.WriteLine("(c) 2005 by Jane Doe - jane.doe@mail.example");
				Console.WriteLine();
				Console.WriteLine("usage: MIAInclude <file.mia>");
				Console.WriteLine();
				Console.WriteLine("");
				return 1;
			}

			try
			{
				string path = args[0];
				Console.WriteLine();
				Console.WriteLine("Reading file {0}", path);
				string dirname = Path.GetDirectoryName(path);
				Mia mia = new Mia();
				mia.Read(path);
				bool bInclude = false;
				int depth = 0;
				ArrayList newList = new ArrayList();
				foreach(Token t in mia.List)
				{
					// While inside an include region, the old body, with any regions nested in it,
					// is dropped until the region's own end; the end token itself is kept.
					if(!bInclude)
					{
						newList.Add(t);
						if(t.IsInclude)
						{
							bInclude = true;
							// Include paths resolve against the main script's directory, not the
							// working directory.
							string newFile = Path.Combine(dirname, t.IncludePath);
							Console.WriteLine("  including: {0}",newFile);
							Mia inc = new Mia();
							inc.Read(newFile);
							// Fresh GUID IDs keep the spliced tokens from sharing IDs with the
							// main script's tokens, or with another copy of the same include.
							inc.GenerateIDs();
							foreach(Token t2 in inc.List)
							{
								newList.Add(t2);
							}
						}
					}
					else
					{
						// Region starts inside the dropped body raise depth, so only the end at
						// depth 0 closes the include; that end is kept and copying resumes.
						if(t.IsCodeFoldingRegion && !t.IsCodeFoldingRegionEnd) depth++;
						else if(t.IsCodeFoldingRegionEnd && depth > 0) depth--;
						else if(t.IsCodeFoldingRegionEnd)
						{
							bInclude = false;
							newList.Add(t);
						}
					}
				}

				mia.List = (Token[])newList.ToArray(typeof(Token));

				Console.WriteLine();
				Console.WriteLine("Writing backup to {0}", path + ".incbak");
				// The backup is taken only after every read has succeeded, and it overwrites an
				// earlier backup.
				File.Copy(path, path + ".incbak",true);
				Console.WriteLine("Writing mia.");
				mia.Write(path);
			}
			catch(Exception e)
			{
				Console.WriteLine("The operation failed: " + e.Message);
				return 1;
			}

			return  0;
		}

	}
}
