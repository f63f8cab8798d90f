/*
 * The tests work the setup dialog through Dialogs.Drive, naming each step's form by its Name or
 * title text. They check which camera id setup saves to the profile, what the browse list shows,
 * and that the configure-filters button starts GxFWConfig.exe from a folder beside the driver
 * assembly.
 */
using System.IO;
using System.Threading;
using System.Windows.Forms;
using ASCOM.DeviceInterface;
using Xunit;

namespace ASCOM.RenlaBex.Tests
{
	public class DialogTests
	{
		const string Setup = "WheelSetupDialogForm";
		const string Browse = "CameraBrowse";

		[Fact]
		public void APickFromTheBrowseListIsSavedBySetup()
		{
			// The test expects the browse list to leave out the entry whose line starts with "!",
			// and to show the other two in file order.
			Wheels.Use("!1410;Wheel 1;L=0", "1201;Wheel 5;L=0,R=12", "1305;Wheel 3;Clear=0,U=-30,Dark=7");
			Wheels.SaveId("1201");
			object[] listed = null;
			IFilterWheelV2 driver = new StandaloneFilterWheel();
			Assert.True(Dialogs.Drive(driver.SetupDialog,
				(Setup, setup => Dialogs.Click(setup, "buttonCameraBrowse")),
				(Browse, browse =>
				{
					ListBox list = ((CameraBrowse)browse).listBoxCameras;
					listed = new object[list.Items.Count];
					list.Items.CopyTo(listed, 0);
					// Index 1 is "Wheel 3 (id=1305)". After OK and then the setup's own OK, 1305
					// is saved, so the next connect reads Clear, U and Dark.
					list.SelectedIndex = 1;
					Dialogs.Click(browse, "buttonOK");
				}),
				(Setup, setup => Dialogs.Click(setup, "cmdOK"))));

			Assert.Equal(new object[] { "Wheel 5 (id=1201)", "Wheel 3 (id=1305)" }, listed);
			IFilterWheelV2 next = new StandaloneFilterWheel();
			next.Connected = true;
			Assert.Equal(new[] { "Clear", "U", "Dark" }, next.Names);
			next.Connected = false;
		}

		[Fact]
		public void SetupKeepsTheIdUnlessOKGivesAnother()
		{
			// With no wheels in the file, saving an id needs no wheel to be present.
			Wheels.Use("# no wheels");
			Wheels.SaveId("1201");
			Assert.True(Dialogs.Drive(new StandaloneFilterWheel().SetupDialog,
				(Setup, setup => { Dialogs.Type(setup, "1305"); Dialogs.Click(setup, "cmdOK"); })));
			Assert.Equal("1305", Wheels.SavedId());

			// A non-numeric id leaves the saved 1305 unchanged even when OK is pressed.
			Assert.True(Dialogs.Drive(new StandaloneFilterWheel().SetupDialog,
				(Setup, setup => { Dialogs.Type(setup, "wheel"); Dialogs.Click(setup, "cmdOK"); })));
			Assert.Equal("1305", Wheels.SavedId());

			// With no wheels, Browse shows a message box titled "Filter Wheel" instead of the
			// list. Cancel then discards the typed 1201.
			Assert.True(Dialogs.Drive(new StandaloneFilterWheel().SetupDialog,
				(Setup, setup => Dialogs.Click(setup, "buttonCameraBrowse")),
				("Filter Wheel", message => message.Close()),
				(Setup, setup => { Dialogs.Type(setup, "1201"); Dialogs.Click(setup, "cmdCancel"); })));
			Assert.Equal("1305", Wheels.SavedId());
		}

		[Fact]
		public void ConfigureFiltersStartsTheToolBesideTheDriver()
		{
			string folder = Path.Combine(Path.GetDirectoryName(typeof(CameraHandler).Assembly.Location), "gXfwcf");
			string tool = Path.Combine(folder, "GxFWConfig.exe");
			string started = Path.Combine(Path.GetTempPath(), "renlabex-tool-started");
			// The folder is removed first, so the first click finds no tool and must leave the
			// dialog open without an exception.
			if (Directory.Exists(folder))
				Directory.Delete(folder, true);
			File.Delete(started);

			Assert.True(Dialogs.Drive(new StandaloneFilterWheel().SetupDialog,
				(Setup, setup =>
				{
					Dialogs.Click(setup, "buttonConfigureFilters");
					Directory.CreateDirectory(folder);
					// The tool is a shell script that creates the marker file. The file only
					// exists if the driver started the tool.
					File.WriteAllText(tool, "#!/bin/sh\ntouch " + started + "\n");
					System.Diagnostics.Process.Start("chmod", "+x " + tool).WaitForExit();
					Dialogs.Click(setup, "buttonConfigureFilters");
				}),
				(Setup, setup => Dialogs.Click(setup, "cmdCancel"))));

			// The tool runs apart from the test, so this polls for up to 50 × 100 ms = 5 s.
			for (int wait = 0; !File.Exists(started) && wait < 50; wait++)
				Thread.Sleep(100);
			Assert.True(File.Exists(started));
		}
	}
}
