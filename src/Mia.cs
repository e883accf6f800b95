/*
 * Reads and writes the script's line-based Latin-1 format. The format has these sections, each
 * ended by a "$" line: command names, one ID per command in the same order, parameter blocks keyed
 * by ID, one comment line per command, and one trailing line per command. Read fills List and each
 * Token from these sections, and Write emits them again from List. Tokens can therefore be added,
 * replaced or given new IDs between the two calls. Read's parse-dump mode instead prints one case
 * line for each distinct command, giving its parameter count.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
namespace MIAInclude
{
	class Mia
	{
		public Token[] List;

		/// <summary>
		/// Gives every token a new braced GUID; Write emits each parameter block under its token's
		/// current ID, so the blocks follow.
		/// </summary>
		public void GenerateIDs()
		{
			foreach(Token t in this.List)
			{
				t.ID = "{" + Guid.NewGuid().ToString() + "}";
			}
		}

		public void Read(string path)
		{
			this.Read(path,false);
		}
		public void Read(string path, bool parseDump)
		{
			using(StreamReader sr = new StreamReader(path,Encoding.Latin1))
			{
				ArrayList tokens = new ArrayList();

				string line;
				// Command names run to the first "$"; reaching end of file first throws.
				while((line = sr.ReadLine()) != "$")
				{
					if(line == null) throw new Exception("Unknown format!");
					tokens.Add(new Token(line));
				}

				this.List = (Token[])tokens.ToArray(typeof(Token));
				for(int i=0; i<this.List.Length; i++)
				{
					// IDs are positional: the i-th ID line belongs to the i-th command.
					this.List[i].ID = sr.ReadLine();
				}

				if((line = sr.ReadLine()) != "$") throw new Exception("Unknown format (after ids)!");

				// Maps ID to token so that parameter blocks can find their owner; if two tokens
				// share an ID, the later one wins.
				Hashtable byId = new Hashtable();
				foreach(Token t in this.List)
				{
					byId[t.ID] = t;
				}

				if(parseDump)
				{
					string id = sr.ReadLine();
					tokens = new ArrayList();
					// The entry's own ID is stored as the first element, which is why the printed
					// count below is Length-1.
					tokens.Add(id);
					string next;
					while(true)
					{
						next = sr.ReadLine();
						// A line that is one of the script's IDs starts the next entry.
						if(byId.Contains(next) || next == "$")
						{
							if(!byId.Contains(id))
							{
								throw new Exception("Unknown ID");
							}
							Token tok = (Token)byId[id];
							tok.Params = (string[])tokens.ToArray(typeof(string));
							tokens = new ArrayList();
							if(next == "$") break;
							id = next;
						}
						tokens.Add(next);
					}

					tokens = new ArrayList();
					// Only the first token of each command name is reported; Sort orders them by
					// Cmd through Token.CompareTo.
					Hashtable firstByCmd = new Hashtable();
					foreach(Token t in this.List)
					{
						if(!firstByCmd.Contains(t.Cmd))
						{
							firstByCmd[t.Cmd] = t;
							tokens.Add(t);
						}
					}
					tokens.Sort();
					foreach(Token t in tokens)
					{
						Console.WriteLine(" case \"{0}\": return {1};", t.Cmd, (t.Params != null ? t.Params.Length-1 : 0));
					}
					return;
				}


				// Each block is an ID line followed by exactly ParamCount lines; tokens with no
				// block keep Params null, and an ID that matches no token throws.
				while(true)
				{
					line = sr.ReadLine();
					if(line == "$") break;

					if(!byId.Contains(line))
					{
						throw new Exception("Unknown ID");
					}
					Token tok = (Token)byId[line];
					tok.Params = new string[tok.ParamCount];

					for(int i=0; i<tok.Params.Length; i++)
					{
						tok.Params[i] = sr.ReadLine();
					}
				}

				for(int i=0; i<this.List.Length; i++)
				{
					line = sr.ReadLine();
					this.List[i].Comment = line;
					// Comment lines must be "C" or empty; a missing line reads as null and also
					// throws.
					if(line != "C" && line != "") throw new Exception("Unknown comment string");
				}

				// Lines between the last comment line and the next "$" are discarded, and Write
				// emits none there.
				while((line = sr.ReadLine()) != "$")
				{
					if(line == null) throw new Exception("Unknown format!");
				}

				for(int i=0; i<this.List.Length; i++)
				{
					this.List[i].Last = sr.ReadLine();
				}

				while((line = sr.ReadLine()) != "$")
				{
					if(line == null) throw new Exception("Unknown format!");
				}
				// Nothing may follow the final "$".
				if(sr.ReadLine() != null) throw new Exception("End expected!");
			}
		}

		public void Dump()
		{
			foreach(Token t in this.List)
			{
				Console.WriteLine(t.Cmd + " " + t.ID);
				if(t.Params != null)
				{
					foreach(string p in t.Params)
					{
						Console.WriteLine("  " + p);
					}
				}
			}
		}

		public void Write(string path)
		{
			using(StreamWriter sw = new StreamWriter(path,false,Encoding.Latin1))
			{
				foreach(Token t in this.List)
				{
					sw.WriteLine(t.Cmd);
				}
				sw.WriteLine("$");

				foreach(Token t in this.List)
				{
					sw.WriteLine(t.ID);
				}
				sw.WriteLine("$");

				// Only tokens whose Params is set get a block, so a token read without one stays
				// without one.
				foreach(Token t in this.List)
				{
					if(t.Params != null)
					{
						sw.WriteLine(t.ID);
						foreach(string p in t.Params)
						{
							sw.WriteLine(p);
						}
					}
				}
				sw.WriteLine("$");

				foreach(Token t in this.List)
				{
					sw.WriteLine(t.Comment);
				}
				sw.WriteLine("$");

				foreach(Token t in this.List)
				{
					sw.WriteLine(t.Last);
				}
				sw.WriteLine("$");
			}
		}
	}
}
