using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace ASCOM.RenlaBex.Tests
{
	/// <summary>
	/// Works the driver's dialogs as a user does: each step runs on the UI thread, on the form of
	/// its name or title, once that form is shown. Returns false when the forms still open 10 s
	/// after the last step had to be disposed because they no longer answered.
	/// </summary>
	static class Dialogs
	{
		public static bool Drive(Action show, params (string form, Action<Form> act)[] steps)
		{
			ManualResetEvent finished = new ManualResetEvent(false);
			bool forced = false;
			Thread user = new Thread(() =>
			{
				foreach (var step in steps)
				{
					Form form = null;
					for (int wait = 0; form == null && wait < 100; wait++, Thread.Sleep(100))
						form = Application.OpenForms.Cast<Form>().LastOrDefault(f => (f.Name == step.form || f.Text == step.form) && f.Visible);
					if (form == null)
						break;
					ManualResetEvent started = new ManualResetEvent(false);
					form.BeginInvoke((Action)(() => { started.Set(); step.act(form); }));
					started.WaitOne();
					Thread.Sleep(300);
				}
				if (!finished.WaitOne(10000))
				{
					forced = true;
					foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
						open.BeginInvoke((Action)open.Dispose);
				}
			});
			user.Start();
			show();
			finished.Set();
			user.Join();
			return !forced;
		}

		public static void Click(Form form, string button)
		{
			((Button)form.Controls[button]).PerformClick();
		}

		public static void Type(Form form, string text)
		{
			form.Controls["textBoxCameraID"].Text = text;
		}
	}
}
