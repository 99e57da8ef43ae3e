/*
 * Drives CMainForm and its MainframeWindow children on an STA thread through Ui.Run, while an
 * Answers instance answers each modal window in turn and records its text, so a test can check
 * both the outcome and the messages shown. Each test writes the Sample into a file of its own,
 * opens it, and reads the form's private configuration by reflection to see state the form does
 * not expose. The constructor resets MRU1 and ShowHelp on the shared settings, so every test
 * starts from the same settings.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Perception.Common;
using Xunit;

namespace ConfigurationManager.Tests
{
	// The jobs of the editor, run through its main form and mainframe windows as the user's commands do.
	[Collection("ConfigurationManager")]
	public class JobsTests
	{
		readonly ConfigurationManagerFixture m_Fixture;

		public JobsTests(ConfigurationManagerFixture fixture)
		{
			m_Fixture = fixture;
			// MRU1 is cleared so the open test can see its file arrive there, and ShowHelp is set
			// back to true because the help test turns it off.
			Properties.Settings.Default.MRU1 = string.Empty;
			Properties.Settings.Default.ShowHelp = true;
		}

		static CMainForm Start(string file = "")
		{
			// The last argument is false here, while the help test passes true and gets a help
			// window; StartsEmpty checks that no modal window opens with false.
			var form = new CMainForm(file, true, false, false);
			form.Show();
			return form;
		}

		static MainframeWindow Window(CMainForm form, string name)
		{
			// Single throws when no window, or more than one, has this caption.
			return form.MdiChildren.OfType<MainframeWindow>().Single(w => w.Text == name);
		}

		static Configuration ConfigurationOf(CMainForm form)
		{
			// If the private field is renamed, GetField returns null and these tests fail with a
			// NullReferenceException.
			return (Configuration)typeof(CMainForm).GetField("m_Configuration", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
		}

		[Fact]
		public void StartsEmptyOrWithOneWindowPerMainframe()
		{
			string file = m_Fixture.Write("start.pofflineconfig");
			Ui.Run(() =>
			{
				// With no answers, any modal window would be cancelled and its text recorded, so
				// the check at the end proves that none opened.
				using (var answers = new Answers(new DialogResult[0]))
				{
					using (CMainForm empty = Start())
					{
						Assert.Empty(empty.MdiChildren);
						Assert.Contains("Untitled", empty.Text);
					}
					using (CMainForm form = Start(file))
					{
						// Sorted, because the order of the MDI children is not part of the check.
						Assert.Equal(new[] { "Portable", "Tower" }, form.MdiChildren.Select(f => f.Text).OrderBy(t => t));
						Assert.Contains("start.pofflineconfig", form.Text);
					}
					Assert.Empty(answers.Texts);
				}
			});
		}

		[Fact]
		public void SecondStartHandsItsFileToTheRunningInstance()
		{
			string file = m_Fixture.Write("second.pofflineconfig");
			Ui.Run(() =>
			{
				using (CMainForm form = Start())
				{
					// Registering the handler lets the call from the second instance reach this
					// form; the finally block unregisters it so later tests do not receive it.
					var handler = new IPCHandler(form);
					DDEHandler.RegisterParser(handler);
					try
					{
						// The remoting channel calls in on a thread of its own.
						var caller = new Thread(() => new DDEHandler().InvokeExistingInstance(new[] { "/Advanced", file }));
						caller.Start();
						caller.Join();
						// Polls for up to 200 × 10 ms = 2 s, pumping messages so the work handed
						// to the UI thread can run and create the windows.
						for (int i = 0; i < 200 && form.MdiChildren.Length == 0; i++)
						{
							Application.DoEvents();
							Thread.Sleep(10);
						}
						Assert.Equal(2, form.MdiChildren.Length);
						// The children belong to the UI thread, not to the caller's thread.
						Assert.All(form.MdiChildren, child => Assert.False(child.InvokeRequired));
					}
					finally
					{
						DDEHandler.UnregisterParser(handler);
					}
				}
			});
		}

		[Fact]
		public void OpenRemoveAndSaveUpdatesFileAndRecentFiles()
		{
			string file = m_Fixture.Write("open.pofflineconfig");
			Ui.Run(() =>
			{
				// The single Yes answers the question before Portable is removed.
				using (var answers = new Answers(DialogResult.Yes))
				using (CMainForm form = Start())
				{
					form.LoadFile(file);
					Assert.Equal(file, Properties.Settings.Default.MRU1);

					Window(form, "Portable").Close();
					// Single shows that saving to the already known file opened no further window.
					Assert.Contains("remove mainframe Portable", answers.Texts.Single());
					Assert.True(ConfigurationOf(form).IsDirty);

					form.SaveConfiguration();
					// Reads the saved file back from disk, so the removal must have been written,
					// not only made in memory.
					Assert.Equal(new[] { "Tower" }, Configuration.Load(file).Mainframes.Select(m => m.NetworkName));
				}
			});
		}

		[Fact]
		public void ClosingWithUnsavedChangesAsksToSaveAndKeepsTheMainframes()
		{
			string file = m_Fixture.Write("close.pofflineconfig");
			Ui.Run(() =>
			{
				// Two closes with two windows each: the save question (Texts[1]) gets Cancel, so
				// the first close leaves the form open; the second close ends with No, so nothing
				// is written.
				using (var answers = new Answers(DialogResult.Yes, DialogResult.Cancel, DialogResult.Yes, DialogResult.No))
				using (CMainForm form = Start(file))
				{
					Window(form, "Tower").Mainframe.DiskSize1 = 2;

					form.Close();
					Assert.False(form.IsDisposed);
					form.Close();
					Assert.Equal(4, answers.Texts.Count);
					Assert.Contains("Do you want to save it?", answers.Texts[1]);
					Assert.Equal(2, ConfigurationOf(form).Mainframes.Length);
					// Mainframes[1] is Tower, in the Sample's order; the file keeps its old
					// DiskSize1 of 0, not the edited 2.
					Assert.Equal(0.0, Configuration.Load(file).Mainframes[1].DiskSize1);
				}
			});
		}

		[Fact]
		public void ExportedMainframeImportsOnceOnly()
		{
			string file = m_Fixture.Write("export.pofflineconfig");
			string exported = Path.Combine(m_Fixture.Folder, "tower.pofflinemainframe");
			Ui.Run(() =>
			{
				// The OK answers the duplicate-name message shown when Tower is added a second
				// time.
				using (var answers = new Answers(DialogResult.OK))
				using (CMainForm form = Start(file))
				{
					Window(form, "Tower").SaveMainframe(exported);
					Mainframe imported = Mainframe.Load(exported);
					Assert.Equal(new[] { "SN1001", "127.0.0.3" }, new[] { imported.SerialNumber, imported.IPAddress });
					Assert.Equal(2, imported.Recorders.Single().Slot);

					// The form's configuration already holds Tower, so the add is refused with a
					// message, while an empty Configuration accepts the same mainframe.
					Assert.False(ConfigurationOf(form).AddMainframe(imported));
					Assert.Contains("named Tower already exists", answers.Texts.Single());
					Assert.True(new Configuration().AddMainframe(imported));
				}
			});
		}

		[Fact]
		public void AddMainframeDialogRefusesEmptyNameOrSerialAndTakesTheSettings()
		{
			// Created outside Ui.Run so its fields can still be checked after the UI thread has
			// ended.
			var mainframe = new Mainframe();
			Ui.Run(() =>
			{
				using (var answers = new Answers(DialogResult.OK, DialogResult.OK))
				using (var dialog = new MainframeSelect(mainframe, true))
				{
					// The first close has an empty name and the second an empty serial; both are
					// refused with a message and the dialog stays open.
					dialog.Show();
					dialog.DialogResult = DialogResult.OK;
					dialog.Close();
					Ui.Find<TextBox>(dialog, "textBoxName").Text = "Rack";
					dialog.DialogResult = DialogResult.OK;
					dialog.Close();
					Assert.False(dialog.IsDisposed);
					// TextOf joins the caption and string fields with '|', so the part starting
					// with "The" is the message itself.
					Assert.Equal(new[] { "The mainframe needs a name.", "The assigned serial number is invalid." }, answers.Texts.Select(t => t.Split('|').First(s => s.StartsWith("The"))));

					// Index 1 and index 2 become MainframeType 1 and Revision 2, and the unchecked
					// box becomes DHCP 0, as the final assert shows.
					Ui.Find<ComboBox>(dialog, "comboBoxMainframes").SelectedIndex = 1;
					Ui.Find<ComboBox>(dialog, "cmbItfModel").SelectedIndex = 2;
					Ui.Find<TextBox>(dialog, "textBoxSerial").Text = "SN3003";
					Ui.Find<CheckBox>(dialog, "chkDHCP").Checked = false;
					Ui.Find<IPAddressControl>(dialog, "textBoxIP").Text = "127.0.0.5";
					dialog.DialogResult = DialogResult.OK;
					dialog.Close();
				}
			});
			Assert.Equal(new object[] { "Rack", "SN3003", 1, 2, 0, "127.0.0.5" },
				new object[] { mainframe.NetworkName, mainframe.SerialNumber, mainframe.MainframeType, mainframe.Revision, mainframe.DHCP, mainframe.IPAddress });
		}

		[Fact]
		public void ChildTakesModulesInFreeSlotsAndEditsRecorderAndMainframe()
		{
			string file = m_Fixture.Write("edit.pofflineconfig");
			Ui.Run(() =>
			{
				// A function answer fills in the modal dialog before returning OK, because Answers
				// calls it with that form.
				Func<Form, DialogResult> serial = f =>
				{
					Ui.Find<TextBox>(f, "textBoxSerial").Text = "R300";
					return DialogResult.OK;
				};
				Func<Form, DialogResult> address = f =>
				{
					Ui.Find<IPAddressControl>(f, "textBoxIP").Text = "127.0.0.2";
					return DialogResult.OK;
				};
				// The third answer is the OK for the duplicate-address message.
				using (var answers = new Answers(serial, address, f => DialogResult.OK))
				using (CMainForm form = Start(file))
				{
					MainframeWindow tower = Window(form, "Tower");
					RecorderOptions module = Program.m_ConfigOptions.Recorders.First(r => r.PartNumber == "REC-6CH-1KV");
					// Slot 2 holds R100 from the Sample, and slot 9 is refused as well; slot 3 is
					// free.
					Assert.False(tower.AddModule(module, 2));
					Assert.False(tower.AddModule(module, 9));
					Assert.True(tower.AddModule(module, 3));

					Recorder added = tower.Mainframe.Recorders.Single(r => r.Slot == 3);
					// The new recorder takes its six channels from the chosen module options.
					Assert.Equal(6, added.ChannelCount);
					tower.EditRecorder(added);
					Assert.Equal("R300", added.SerialNumber);

					// The Portable mainframe has this address already: the old one stays.
					tower.EditMainframe();
					// Texts[2] is the third window: after the recorder dialog (0) and the
					// mainframe dialog (1).
					Assert.Contains("127.0.0.2 is already assigned to mainframe Portable", answers.Texts[2]);
					Assert.Equal("127.0.0.3", tower.Mainframe.IPAddress);
				}
			});
		}

		[Fact]
		public void EditMainframeRefusesAnotherMainframesNameOrSerial()
		{
			string file = m_Fixture.Write("duplicate.pofflineconfig");
			Ui.Run(() =>
			{
				// The lower-case "portable" still clashes with Portable, so the name check ignores
				// case.
				Func<Form, DialogResult> name = f =>
				{
					Ui.Find<TextBox>(f, "textBoxName").Text = "portable";
					return DialogResult.OK;
				};
				Func<Form, DialogResult> serial = f =>
				{
					Ui.Find<TextBox>(f, "textBoxName").Text = "Tall";
					Ui.Find<TextBox>(f, "textBoxSerial").Text = "SN2002";
					return DialogResult.OK;
				};
				// The answers come in order: name dialog, its message, serial dialog, its message.
				using (var answers = new Answers(name, f => DialogResult.OK, serial, f => DialogResult.OK))
				using (CMainForm form = Start(file))
				{
					MainframeWindow tower = Window(form, "Tower");
					tower.EditMainframe();
					Assert.Contains("A mainframe named portable already exists", answers.Texts[1]);
					tower.EditMainframe();
					Assert.Contains("Mainframe Portable already has the serial number SN2002", answers.Texts[3]);
					// Both refused edits leave the name, the serial and the window caption
					// unchanged.
					Assert.Equal(new[] { "Tower", "SN1001", "Tower" }, new[] { tower.Mainframe.NetworkName, tower.Mainframe.SerialNumber, tower.Text });
				}
			});
		}

		[Fact]
		public void PowerOnRefusesEditsAndPowerOffAsks()
		{
			string file = m_Fixture.Write("power.pofflineconfig");
			Ui.Run(() =>
			{
				// Two OKs for the messages refusing the add and the close, then No and Yes for the
				// two power-off questions.
				using (var answers = new Answers(DialogResult.OK, DialogResult.OK, DialogResult.No, DialogResult.Yes))
				using (CMainForm form = Start(file))
				{
					MainframeWindow tower = Window(form, "Tower");
					tower.StartMainframe();
					Assert.True(tower.IsRunning);

					Assert.False(tower.AddModule(Program.m_ConfigOptions.Recorders[0], 3));
					// Closing is refused while the mainframe runs, so the configuration still
					// holds both mainframes.
					tower.Close();
					Assert.Equal(2, ConfigurationOf(form).Mainframes.Length);

					// The first stop is answered No and the mainframe keeps running; the second is
					// answered Yes.
					tower.StopMainframe(true);
					Assert.True(tower.IsRunning);
					tower.StopMainframe(true);
					Assert.False(tower.IsRunning);
					Assert.All(answers.Texts.Take(2), t => Assert.Contains("not allowed while it is running", t));
					Assert.Contains("power off mainframe Tower", answers.Texts[3]);
				}
			});
		}

		[Fact]
		public void MainframeOrRecorderWithoutPlaceIsReportedAndTakenOut()
		{
			// MainframeType 5 gives Portable no valid type, and slot 9 gives Tower's recorder no
			// valid place.
			string file = m_Fixture.Write("problem.pofflineconfig", ConfigurationManagerFixture.Sample
				.Replace("<MainframeType>2</MainframeType>", "<MainframeType>5</MainframeType>")
				.Replace("<Slot>2</Slot>", "<Slot>9</Slot>"));
			Ui.Run(() =>
			{
				using (var answers = new Answers(DialogResult.OK, DialogResult.OK))
				using (CMainForm form = Start(file))
				{
					// Polls for up to 2 s until the window of the removed mainframe has gone.
					for (int i = 0; i < 200 && form.MdiChildren.Length > 1; i++)
					{
						Application.DoEvents();
						Thread.Sleep(10);
					}
					Assert.Equal(new[] { "Tower" }, form.MdiChildren.Select(f => f.Text));
					Assert.Equal(0, ConfigurationOf(form).Mainframes.Single().RecorderCount);
					Assert.Contains(answers.Texts, t => t.Contains("Mainframe Portable is removed"));
					Assert.Contains(answers.Texts, t => t.Contains("slot H of mainframe Tower does not fit"));
				}
			});
		}

		[Fact]
		public void HelpPageAtStartupKeepsTheShowAtStartupChoice()
		{
			Ui.Run(() =>
			{
				// The answer ticks chkDontShow before pressing OK, so the choice is saved.
				using (var answers = new Answers(f => { Ui.Find<CheckBox>(f, "chkDontShow").Checked = true; return DialogResult.OK; }))
				{
					using (var form = new CMainForm("", true, false, true))
					{
						form.Show();
						Application.DoEvents();
					}
					// Turned off: the next start shows no help.
					using (var form = new CMainForm("", true, false, true))
					{
						form.Show();
						Application.DoEvents();
					}
					// Only the first start opened a help window.
					Assert.Single(answers.Texts);
					Assert.Contains("Help", answers.Texts[0]);
				}
			});
			// Checked after the UI thread has ended: the choice has reached the shared settings.
			Assert.False(Properties.Settings.Default.ShowHelp);
		}
	}
}
