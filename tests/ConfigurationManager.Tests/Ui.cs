using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace ConfigurationManager.Tests
{
	// Runs Windows Forms work on a thread of its own, as the program's UI thread.
	static class Ui
	{
		public static void Run(Action action)
		{
			Exception error = null;
			var thread = new Thread(() =>
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					error = e;
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(TimeSpan.FromSeconds(60)), "UI work did not finish");
			if (error != null)
				ExceptionDispatchInfo.Capture(error).Throw();
		}

		public static T Find<T>(Control parent, string name) where T : Control
		{
			return (T)parent.Controls.Find(name, true).Single();
		}
	}

	// Answers the modal windows (message boxes, dialogs) the program opens, one answer each in turn,
	// and keeps their texts. A window beyond the given answers is cancelled, so nothing stays open.
	sealed class Answers : IDisposable
	{
		readonly System.Windows.Forms.Timer m_Timer = new System.Windows.Forms.Timer { Interval = 50 };
		readonly Queue<Func<Form, DialogResult>> m_Answers;
		readonly HashSet<Form> m_Answered = new HashSet<Form>();
		public readonly List<string> Texts = new List<string>();

		public Answers(params Func<Form, DialogResult>[] answers)
		{
			m_Answers = new Queue<Func<Form, DialogResult>>(answers);
			m_Timer.Tick += Tick;
			m_Timer.Start();
		}

		public Answers(params DialogResult[] answers) : this(answers.Select(a => (Func<Form, DialogResult>)(f => a)).ToArray())
		{
		}

		void Tick(object sender, EventArgs e)
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
			{
				if (!form.Modal || !form.Visible || m_Answered.Contains(form))
					continue;
				m_Answered.Add(form);
				Texts.Add(TextOf(form));
				form.DialogResult = m_Answers.Count > 0 ? m_Answers.Dequeue()(form) : DialogResult.Cancel;
			}
		}

		// A message box keeps its message in a field of its own; a dialog has its caption.
		static string TextOf(Form form)
		{
			var texts = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
				.Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(form) as string);
			return form.Text + "|" + string.Join("|", texts);
		}

		public void Dispose()
		{
			m_Timer.Dispose();
		}
	}
}
