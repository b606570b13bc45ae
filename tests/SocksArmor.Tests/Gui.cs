/*
 * Test helpers for WinForms code run on the test thread. A collection keeps GUI tests from running
 * in parallel. Gui's 50 ms timer scans open forms, answers message boxes and hands other modal
 * dialogs to OnDialog. Pump runs the message loop until a condition holds, and Field and Call
 * reach private members through reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace SocksArmor.Tests
{
	/// <summary>
	/// Runs this collection's tests apart from other collections, since they share
	/// Application.OpenForms and the culture of the test thread.
	/// </summary>
	[CollectionDefinition("GUI", DisableParallelization = true)]
	public class GuiCollection
	{
	}

	/// <summary>
	/// Drives windows on the current thread: answers message boxes from a queue (OK when it is
	/// empty), keeping their texts, and hands any other dialog to OnDialog.
	/// </summary>
	public class Gui : IDisposable
	{
		public readonly List<string> Messages = new List<string>();
		public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
		public Action<Form> OnDialog;
		private readonly Timer myTimer = new Timer();

		public Gui()
		{
			myTimer.Interval = 50;
			myTimer.Tick += delegate
			{
				// Copies the list first because setting DialogResult closes a form while the loop
				// runs; the timer ticks only while messages are pumped, such as inside a modal
				// loop.
				foreach(Form form in Application.OpenForms.Cast<Form>().ToArray())
				{
					if(form.GetType().Name == "MessageBoxForm")
					{
						Messages.Add(Field<string>(form, "msgbox_text"));
						form.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.OK;
					}
					else if(form.Modal && OnDialog != null)
						OnDialog(form);
				}
			};
			myTimer.Start();
		}

		public void Pump(Func<bool> until)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while(!until())
			{
				// Fails the test after 20 seconds instead of looping forever.
				Assert.True(watch.ElapsedMilliseconds < 20000, "the window did not get there in time");
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		public static T Field<T>(object owner, string name)
		{
			// Searches base types as well, because GetField on the runtime type does not return
			// private fields declared on a base class.
			for(Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if(field != null)
					return (T)field.GetValue(owner);
			}
			throw new MissingFieldException(owner.GetType().Name, name);
		}

		public static void Call(object owner, string method, params object[] args)
		{
			owner.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(owner, args);
		}

		public void Dispose()
		{
			myTimer.Dispose();
			foreach(Form form in Application.OpenForms.Cast<Form>().ToArray())
				form.Dispose();
		}
	}
}
