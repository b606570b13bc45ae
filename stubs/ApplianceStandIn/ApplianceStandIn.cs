// Stand-in for the SOCKSArmor appliance, which can't be had here: a console program that listens
// on 127.0.0.1, keeps its store (accounts, nodes, persons, relations, relation objects,
// variables) in an XML data file and computes every answer from that store.
// Start: mono ApplianceStandIn.exe PORT DATAFILE
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

namespace ApplianceStandIn
{
	public class ApplianceServer
	{
		private class Session
		{
			internal int Id;
			internal string User;
			internal long Creation;
			internal long Requests, BytesIn, BytesOut;
			internal List<int> Watches = new List<int>();
			internal TcpClient Client;
			internal StreamWriter Writer;
		}

		private class RequestError : Exception
		{
			internal RequestError(string message) : base(message) { }
		}

		private readonly string myDataFile;
		private readonly XmlDocument myStore = new XmlDocument();
		private readonly object myLock = new object();
		private readonly List<Session> mySessions = new List<Session>();
		private TcpListener myListener;
		private int mySessionCount;

		public ApplianceServer(int port, string dataFile)
		{
			myDataFile = dataFile;
			myStore.Load(dataFile);
			// The last relation uid given out is kept in the store, so that no uid is given twice,
			// after a restart either; a store without it starts from the highest uid it holds.
			if(myStore.DocumentElement.GetAttribute("last-uid") == "")
			{
				int uid = 0;
				foreach(XmlElement held in myStore.SelectNodes("//relation"))
					uid = Math.Max(uid, Int32.Parse(held.GetAttribute("uid")));
				myStore.DocumentElement.SetAttribute("last-uid", uid.ToString());
			}
			myListener = new TcpListener(IPAddress.Loopback, port);
		}

		public int Port
		{
			get { return ((IPEndPoint)myListener.LocalEndpoint).Port; }
		}

		public static void Main(string[] args)
		{
			if(args.Length != 2)
			{
				Console.Error.WriteLine("usage: ApplianceStandIn.exe PORT DATAFILE");
				Environment.Exit(2);
			}
			ApplianceServer server = new ApplianceServer(Int32.Parse(args[0]), args[1]);
			server.Start();
			Console.WriteLine("SOCKSArmor appliance stand-in listening on 127.0.0.1:" + server.Port);
			Thread.Sleep(Timeout.Infinite);
		}

		public void Start()
		{
			myListener.Start();
			Thread accept = new Thread(delegate()
			{
				try
				{
					while(true)
					{
						TcpClient client = myListener.AcceptTcpClient();
						Thread serve = new Thread(Serve);
						serve.IsBackground = true;
						serve.Start(client);
					}
				}
				catch(SocketException) { }
				catch(ObjectDisposedException) { }
			});
			accept.IsBackground = true;
			accept.Start();
		}

		/// <summary>
		/// Stops listening and drops every connection.
		/// </summary>
		public void Stop()
		{
			myListener.Stop();
			lock(myLock)
				foreach(Session session in mySessions.ToArray())
					session.Client.Close();
		}

		private void Serve(object state)
		{
			Session session = new Session();
			session.Client = (TcpClient)state;
			session.Writer = new StreamWriter(session.Client.GetStream(), new UTF8Encoding(false));
			session.Creation = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			lock(myLock)
			{
				session.Id = ++mySessionCount;
				mySessions.Add(session);
			}
			try
			{
				StreamReader reader = new StreamReader(session.Client.GetStream(), Encoding.UTF8);
				string line;
				while((line = reader.ReadLine()) != null && line != "quit")
				{
					lock(myLock)
					{
						session.Requests++;
						session.BytesIn += Encoding.UTF8.GetByteCount(line) + 1;
						XmlElement changed = null;
						string reply;
						try
						{
							reply = "<reply status=\"ok\">" + Execute(session, line, ref changed) + "</reply>";
						}
						catch(RequestError e)
						{
							reply = "<reply status=\"error\">" + Escape(e.Message) + "</reply>";
						}
						Send(session, reply);
						if(changed != null)
							foreach(Session watcher in mySessions)
								foreach(int watch in watcher.Watches)
									Send(watcher, String.Format("<message watch=\"{0}\" from=\"{1}\" event-from=\"{2}\">{3}</message>",
										watch, watcher.Id, session.Id, Serialize(changed).OuterXml));
					}
				}
			}
			catch(IOException) { }
			catch(ObjectDisposedException) { }
			lock(myLock)
				mySessions.Remove(session);
			session.Client.Close();
		}

		private void Send(Session session, string line)
		{
			try
			{
				session.Writer.Write(line + "\n");
				session.Writer.Flush();
				session.BytesOut += Encoding.UTF8.GetByteCount(line) + 1;
			}
			catch(IOException) { }
			catch(ObjectDisposedException) { }
		}

		private static string Escape(string text)
		{
			return System.Security.SecurityElement.Escape(text);
		}

		#region Commands
		/// <summary>
		/// Runs one request and gives the reply's payload; changed is set to the node or person a
		/// change touched.
		/// </summary>
		private string Execute(Session session, string line, ref XmlElement changed)
		{
			List<string> words = Tokenize(line);
			if(words.Count == 0)
				throw new RequestError("empty request");
			if(words[0] == "login")
			{
				foreach(XmlElement account in myStore.DocumentElement.SelectNodes("account"))
					if(words.Count == 3 && account.GetAttribute("user") == words[1] && account.GetAttribute("password") == words[2])
					{
						session.User = words[1];
						return "";
					}
				throw new RequestError("login refused");
			}
			if(session.User == null)
				throw new RequestError("not logged in");
			switch(words[0])
			{
				case "watch":
					session.Watches.Remove(Int32.Parse(words[1]));
					session.Watches.Add(Int32.Parse(words[1]));
					return "";
				case "commit":
					myStore.Save(myDataFile);
					return "";
				case "msnp":
					if(words.Count < 2)
						break;
					return Msnp(session, line.Substring(line.IndexOf("msnp") + 4).Trim(), words.GetRange(1, words.Count - 1), ref changed);
			}
			throw new RequestError("unknown request: " + line);
		}

		private string Msnp(Session session, string line, List<string> words, ref XmlElement changed)
		{
			StringBuilder reply = new StringBuilder();
			switch(words[0] + "/" + words.Count)
			{
				case "serialize/2":
					return Serialize(Find(words[1])).OuterXml;
				case "list/2":
					if(words[1] != "person")
						break;
					foreach(XmlElement person in myStore.DocumentElement.SelectNodes("person"))
						reply.Append(Serialize(person).OuterXml);
					return reply.ToString();
				case "get/2":
					XmlElement held = Variable(words[1]);
					return held != null ? held.OuterXml : "";
				case "threads/1":
					foreach(Session live in mySessions)
						if(live.User != null)
							reply.AppendFormat("<thread id=\"{0}\"><msnp-conntrack creation=\"{1}\" master=\"{2}\"><handle>{3}</handle>"
								+ "<statistics requests=\"{4}\" bytes-in=\"{5}\" bytes-out=\"{6}\"/></msnp-conntrack></thread>",
								live.Id, live.Creation, live == mySessions.Find(delegate(Session s) { return s.User != null; }) ? 1 : 0,
								Escape(live.User), live.Requests, live.BytesIn, live.BytesOut);
					return reply.ToString();
			}
			if(words[0] == "set" && words.Count >= 2)
			{
				string value = line.Substring(line.IndexOf(words[1], 3) + words[1].Length);
				value = value.StartsWith(" ") ? value.Substring(1) : value;
				XmlElement variable = Variable(words[1]);
				if(variable == null)
				{
					variable = myStore.CreateElement("variable");
					variable.SetAttribute("name", words[1]);
					myStore.DocumentElement.AppendChild(variable);
				}
				variable.InnerText = value;
				return "";
			}
			changed = Change(line, words, reply);
			return reply.ToString();
		}

		private XmlElement Change(string line, List<string> words, StringBuilder reply)
		{
			XmlElement target;
			switch(words[0])
			{
				case "create":
					if(words.Count < 3 || FindOrNull(words[2]) != null)
						throw new RequestError("cannot create " + (words.Count > 2 ? words[2] : ""));
					string name = words[2];
					if(words[1] == "node" && name.StartsWith("/"))
					{
						XmlElement parent = Find(ParentPath(name));
						XmlElement node = NewElement(parent, "node", name.Substring(name.LastIndexOf('/') + 1));
						node.SetAttribute("path", name);
						return parent;
					}
					if(words[1] == "person" && words.Count == 4)
					{
						XmlElement person = NewElement(myStore.DocumentElement, "person", name);
						person.SetAttribute("handle", words[3]);
						person.SetAttribute("friendly", "");
						person.SetAttribute("disable", "0");
						person.InsertBefore(myStore.CreateElement("relations"), person.FirstChild);
						return person;
					}
					if(words[1] == "imbitmap")
						return NewElement(myStore.DocumentElement, "imbitmap", name);
					break;
				case "rename":
					target = Find(words[1]);
					if(words.Count >= 3 && (words[2] == "description:" || words[2] == "friendly:"))
					{
						string text = line.Substring(line.IndexOf(words[2], line.IndexOf(words[1]) + words[1].Length) + words[2].Length).Trim();
						if(text.Length >= 2 && text.StartsWith("\"") && text.EndsWith("\""))
							text = text.Substring(1, text.Length - 2);
						if(words[2] == "friendly:")
							target.SetAttribute("friendly", text);
						else
						{
							if(target["description"] == null)
								target.AppendChild(myStore.CreateElement("description"));
							target["description"].InnerText = text;
						}
						return ChangedOf(target);
					}
					if(words.Count != 3)
						break;
					if(target.Name == "node")
					{
						// A node's name is its full path.
						if(!words[2].StartsWith("/"))
							throw new RequestError("not a node path: " + words[2]);
						return MoveNode(target, Find(ParentPath(words[2])), words[2].Substring(words[2].LastIndexOf('/') + 1), reply);
					}
					if(FindOrNull(words[2]) != null)
						throw new RequestError(words[2] + " exists");
					RenameReferences(words[1], words[2]);
					target.SetAttribute("identifier", words[2]);
					reply.AppendFormat("<renamed old=\"{0}\" new=\"{1}\"/>", Escape(words[1]), Escape(words[2]));
					return ChangedOf(target);
				case "add":
					if(words.Count < 3)
						break;
					target = Find(words[2]);
					if(target.Name == "person")
						return AddRelation(target, words);
					XmlElement member = Find(words[1]);
					if(target.Name != "node" || words.Count != 3)
						break;
					if(member.Name == "person")
					{
						if(target.SelectSingleNode("user[text()=" + XPathLiteral(words[1]) + "]") == null)
							NewText(target, "user", words[1]);
						return target;
					}
					if(member.Name == "node" && member.ParentNode != target)
						return MoveNode(member, target, member.GetAttribute("identifier"), reply);
					if(member.Name == "node")
						return target;
					break;
				case "del":
					if(words.Count != 3)
						break;
					target = Find(words[1]);
					if(target.Name == "person")
						return DeleteRelation(target, Relation(target, words[2]));
					foreach(XmlElement user in target.SelectNodes("user"))
						if(user.InnerText == words[2])
						{
							target.RemoveChild(user);
							return target;
						}
					XmlElement child = Find(words[2]);
					if(child.Name != "node" || child.ParentNode != target)
						throw new RequestError(words[2] + " is not in " + words[1]);
					child.ParentNode.RemoveChild(child);
					return target;
				case "move":
					if(words.Count != 4)
						break;
					target = Find(words[1]);
					XmlElement moved = Relation(target, words[2]);
					XmlElement list = (XmlElement)moved.ParentNode;
					int index = Int32.Parse(words[3]);
					if(index < 0 || index >= list.ChildNodes.Count)
						throw new RequestError("no position " + words[3]);
					list.RemoveChild(moved);
					list.InsertBefore(moved, index < list.ChildNodes.Count ? list.ChildNodes[index] : null);
					return target;
				case "modify":
					target = Find(words[1]);
					if(target.Name != "person" || words.Count < 3)
						break;
					if(words.Count == 3 && (words[2] == "disable" || words[2] == "enable"))
					{
						target.SetAttribute("disable", words[2] == "disable" ? "1" : "0");
						return target;
					}
					if(words[2] == "contact:" && words.Count == 5)
					{
						Find(words[4]);
						Relation(target, words[3]).SetAttribute("object", words[4]);
						return target;
					}
					ModifyRelation(Relation(target, words[2]), words.GetRange(3, words.Count - 3));
					return target;
			}
			throw new RequestError("unknown msnp request: " + line);
		}
		#endregion

		#region Relations
		private XmlElement Relation(XmlElement person, string index)
		{
			XmlNodeList relations = person.SelectNodes("relations/relation");
			int position;
			if(!Int32.TryParse(index, out position) || position < 0 || position >= relations.Count)
				throw new RequestError("no relation " + index);
			return (XmlElement)relations[position];
		}

		private XmlElement AddRelation(XmlElement person, List<string> words)
		{
			Find(words[1]);
			int uid = Int32.Parse(myStore.DocumentElement.GetAttribute("last-uid")) + 1;
			myStore.DocumentElement.SetAttribute("last-uid", uid.ToString());
			if(person["relations"] == null)
				person.InsertBefore(myStore.CreateElement("relations"), person.FirstChild);
			XmlElement relation = myStore.CreateElement("relation");
			relation.SetAttribute("uid", uid.ToString());
			relation.SetAttribute("object", words[1]);
			relation.SetAttribute("action", "none");
			relation.SetAttribute("direction", "both");
			relation.SetAttribute("disable", "0");
			relation.AppendChild(myStore.CreateElement("access-list"));
			ModifyRelation(relation, words.GetRange(3, words.Count - 3));
			person["relations"].AppendChild(relation);
			return person;
		}

		private XmlElement DeleteRelation(XmlElement person, XmlElement relation)
		{
			relation.ParentNode.RemoveChild(relation);
			return person;
		}

		private void ModifyRelation(XmlElement relation, List<string> tokens)
		{
			foreach(string token in tokens)
			{
				if(token.StartsWith("action_"))
					relation.SetAttribute("action", token.Substring(7));
				else if(token.StartsWith("direction_"))
					relation.SetAttribute("direction", token.Substring(10));
				else if(token == "enable" || token == "disable")
					relation.SetAttribute("disable", token == "disable" ? "1" : "0");
				else if(token.StartsWith("!"))
				{
					foreach(XmlElement item in relation["access-list"].SelectNodes("item"))
						if(item.InnerText == token.Substring(1))
							relation["access-list"].RemoveChild(item);
				}
				else
				{
					Find(token);
					if(relation["access-list"].SelectSingleNode("item[text()=" + XPathLiteral(token) + "]") == null)
						NewText(relation["access-list"], "item", token);
				}
			}
		}
		#endregion

		#region Store
		private XmlElement FindOrNull(string name)
		{
			foreach(XmlElement element in myStore.SelectNodes("//node"))
				if(element.GetAttribute("path") == name)
					return element;
			foreach(XmlElement element in myStore.DocumentElement.SelectNodes("person|imbitmap"))
				if(element.GetAttribute("identifier") == name)
					return element;
			return null;
		}

		private XmlElement Variable(string name)
		{
			foreach(XmlElement variable in myStore.DocumentElement.SelectNodes("variable"))
				if(variable.GetAttribute("name") == name)
					return variable;
			return null;
		}

		private XmlElement Find(string name)
		{
			XmlElement element = FindOrNull(name);
			if(element == null)
				throw new RequestError("no such object: " + name);
			return element;
		}

		/// <summary>
		/// A node as the protocol gives it: description, members, and its children by name only.
		/// </summary>
		private XmlElement Serialize(XmlElement element)
		{
			if(element.Name != "node")
				return element;
			XmlElement copy = (XmlElement)element.CloneNode(false);
			foreach(XmlElement child in element.ChildNodes)
				copy.AppendChild(child.Name == "node" ? child.CloneNode(false) : child.CloneNode(true));
			return copy;
		}

		private XmlElement ChangedOf(XmlElement element)
		{
			return element.Name == "imbitmap" ? null : element;
		}

		private static string ParentPath(string path)
		{
			int slash = path.LastIndexOf('/');
			return slash <= 0 ? "/" : path.Substring(0, slash);
		}

		private static bool IsUnder(XmlElement node, XmlElement ancestor)
		{
			for(XmlNode walk = node; walk != null; walk = walk.ParentNode)
				if(walk == ancestor)
					return true;
			return false;
		}

		/// <summary>
		/// Moves a node under another with a new last name, renaming it and its subtree; every
		/// changed name goes into the reply.
		/// </summary>
		private XmlElement MoveNode(XmlElement node, XmlElement parent, string identifier, StringBuilder reply)
		{
			if(node.GetAttribute("path") == "/" || IsUnder(parent, node))
				throw new RequestError("cannot move a node under itself");
			string path = (parent.GetAttribute("path") == "/" ? "/" : parent.GetAttribute("path") + "/") + identifier;
			XmlElement existing = FindOrNull(path);
			if(existing != null && existing != node)
				throw new RequestError(path + " exists");
			parent.AppendChild(node);
			node.SetAttribute("identifier", identifier);
			Repath(node, path, reply);
			return parent;
		}

		private void Repath(XmlElement node, string path, StringBuilder reply)
		{
			string old = node.GetAttribute("path");
			if(old != path)
				reply.AppendFormat("<renamed old=\"{0}\" new=\"{1}\"/>", Escape(old), Escape(path));
			node.SetAttribute("path", path);
			foreach(XmlElement child in node.SelectNodes("node"))
				Repath(child, path + "/" + child.GetAttribute("identifier"), reply);
		}

		private void RenameReferences(string oldName, string newName)
		{
			foreach(XmlElement reference in myStore.SelectNodes("//user|//item|//entry[@type='indirect']"))
				if(reference.InnerText == oldName)
					reference.InnerText = newName;
			foreach(XmlElement relation in myStore.SelectNodes("//relation"))
				if(relation.GetAttribute("object") == oldName)
					relation.SetAttribute("object", newName);
		}

		private XmlElement NewElement(XmlElement parent, string name, string identifier)
		{
			XmlElement element = myStore.CreateElement(name);
			element.SetAttribute("identifier", identifier);
			element.AppendChild(myStore.CreateElement("description"));
			parent.AppendChild(element);
			return element;
		}

		private void NewText(XmlElement parent, string name, string text)
		{
			parent.AppendChild(myStore.CreateElement(name)).InnerText = text;
		}

		private static string XPathLiteral(string text)
		{
			return text.Contains("'") ? "\"" + text + "\"" : "'" + text + "'";
		}

		/// <summary>
		/// Splits a request into words; single or double quotes keep a word's spaces and are
		/// dropped.
		/// </summary>
		private static List<string> Tokenize(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			char quote = '\0';
			foreach(char c in line)
			{
				if(quote != '\0')
				{
					if(c == quote)
						quote = '\0';
					else
						word.Append(c);
				}
				else if(c == '\'' || c == '"')
				{
					quote = c;
					word = word ?? new StringBuilder();
				}
				else if(c == ' ')
				{
					if(word != null)
						words.Add(word.ToString());
					word = null;
				}
				else
					(word = word ?? new StringBuilder()).Append(c);
			}
			if(word != null)
				words.Add(word.ToString());
			return words;
		}
		#endregion
	}
}
