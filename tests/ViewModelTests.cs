/*
 * Drives VMChangeEnvironment and VMCurrentEnvironment against the shared Workstation fixture, with
 * their events hooked as the window hooks them. Load selects an environment, runs CmdLoad and
 * blocks until LoadingCompleted before handing back the loader for assertions. SavedNames reads
 * the environment names back from the JSON file. All tests share one fixture in the "Workstation"
 * collection, so xUnit runs them one after another, and a test that adds an environment removes it
 * again.
 */
using EnvironmentSelectionUtility.Data;
using EnvironmentSelectionUtility.Data.Environments;
using EnvironmentSelectionUtility.Logic.ChangeEnvironment;
using EnvironmentSelectionUtility.Logic.Utility;
using EnvironmentSelectionUtility.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Windows.Input;
using Xunit;

namespace EnvironmentSelectionUtility.Tests
{
    /// <summary>
    /// Listing, loading, deleting and saving environments through the view models, joined as the
    /// window joins them.
    /// </summary>
    [Collection("Workstation")]
    public class ViewModelTests
    {
        /// <summary>
        /// Both handlers are attached before LoadEnvironments, so any picker the tests receive can
        /// load and delete.
        /// </summary>
        private static VMChangeEnvironment NewPicker()
        {
            VMChangeEnvironment vm = new VMChangeEnvironment();
            vm.Load += (sender, e) => vm.LoadCurrentEnvOnBackgroundThread();
            vm.DeleteConfirmed += (sender, e) => vm.RemoveSelectedEnvironment();
            vm.LoadEnvironments();
            return vm;
        }

        private static VMDaldeRioEnvironment Select(VMChangeEnvironment vm, string name)
        {
            // Single throws if the name is missing or appears twice.
            VMDaldeRioEnvironment item = vm.AvailableEnvironments.Single(env => env.DaldeRioEnvironment.Name == name);
            // Selecting through IsSelected is what makes CmdLoad executable for a non-current
            // environment.
            item.IsSelected = true;
            return item;
        }

        private static EnvironmentLoader Load(VMChangeEnvironment vm, string name)
        {
            Select(vm, name);
            // The load finishes on a background thread, so the test waits on a handle instead of
            // returning at once.
            using (ManualResetEventSlim completed = new ManualResetEventSlim())
            {
                // The handler is kept so it can be detached. Otherwise a later load on the same
                // picker would signal an event that has already been disposed.
                EventHandler<EventArgs> handler = (sender, e) => completed.Set();
                vm.LoadingCompleted += handler;
                Assert.True(((ICommand)vm.CmdLoad).CanExecute(null));
                ((ICommand)vm.CmdLoad).Execute(null);
                // Wait returns false after 30 seconds, which fails the test instead of hanging it.
                Assert.True(completed.Wait(TimeSpan.FromSeconds(30)));
                vm.LoadingCompleted -= handler;
            }
            return vm.EnvLoader;
        }

        private static List<string> SavedNames()
        {
            // The file is a JSON array of environment objects, each with a Name property.
            using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(Scratch.JsonFileName)))
            {
                return json.RootElement.EnumerateArray().Select(env => env.GetProperty("Name").GetString()).ToList();
            }
        }

        [Fact]
        public void ListsEnvironmentsAndPreselectsTheCurrentOne()
        {
            VMChangeEnvironment vm = new VMChangeEnvironment();
            List<string> changed = new List<string>();
            vm.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            vm.LoadEnvironments();
            Assert.Contains("AvailableEnvironments", changed);

            Assert.Equal(SavedNames().OrderBy(name => name), vm.AvailableEnvironments.Select(env => env.DaldeRioEnvironment.Name).OrderBy(name => name));
            // The fixture's mapped setup matches only "Current", so exactly one entry is flagged
            // as current.
            Assert.Equal(new[] { "Current" }, vm.AvailableEnvironments.Where(env => env.IsCurrentEnvironment).Select(env => env.DaldeRioEnvironment.Name));
            Assert.Equal("Current", vm.SelectedEnvironment.DaldeRioEnvironment.Name);
            Assert.True(vm.SelectedEnvironment.IsSelected);
            // With the current environment selected, loading is disabled.
            Assert.False(((ICommand)vm.CmdLoad).CanExecute(null));
        }

        [Fact]
        public void ClientRunningIsSeen()
        {
            Assert.False(General.IsDaldeRioRunning());
            // The check is expected to look for a process named DBWALONE. Copying a sleep binary
            // under that name starts one that lasts 30 seconds.
            string program = Path.Combine(Scratch.Root, "DBWALONE");
            File.Copy("/bin/sleep", program, true);
            using (Process client = Process.Start(program, "30"))
            {
                try
                {
                    // A short pause gives the new process time to show up in the process list.
                    Thread.Sleep(200);
                    Assert.True(General.IsDaldeRioRunning());
                }
                finally
                {
                    // Killing the process and waiting for it makes the last check see it gone.
                    client.Kill();
                    client.WaitForExit();
                }
            }
            Assert.False(General.IsDaldeRioRunning());
        }

        [Fact]
        public void LoadMapsTheEnvironmentsDrives()
        {
            EnvironmentLoader loader = Load(NewPicker(), "Drives Only");

            Assert.True(loader.AllOk, loader.ErrorMessage);
            // The file lists \\srv\projects, but the mapped path reads back upper-cased as
            // \\SRV\PROJECTS.
            Assert.Equal(@"\\SRV\PROJECTS", MappedDrives.GetMappedPath("P:"));
            Assert.Equal(@"\\SRV\QUALITY", MappedDrives.GetMappedPath("Q:"));
        }

        [Fact]
        public void FailedDriveRestoresTheFirstAndALaterLoadSucceeds()
        {
            VMChangeEnvironment vm = NewPicker();

            EnvironmentLoader loader = Load(vm, "Bad Second Drive");
            Assert.False(loader.AllOk);
            // "1:" is not a drive letter, so mapping fails. M: is put back to \\srv\main, the
            // mapping it had before the load.
            Assert.StartsWith(@"Error mapping drive 1: to \\SRV\BAD", loader.ErrorMessage);
            Assert.Equal(@"\\srv\main", MappedDrives.GetMappedPath("M:"));

            // The same picker loads again after the failure, and this time the error message is
            // empty.
            loader = Load(vm, "Drives Only");
            Assert.True(loader.AllOk, loader.ErrorMessage);
            Assert.Equal("", loader.ErrorMessage);
        }

        [Fact]
        public void MissingRegistryModifierRestoresDrives()
        {
            EnvironmentLoader loader = Load(NewPicker(), "With Registry");

            Assert.False(loader.AllOk);
            // The environment has a parameters path, which needs RegistryModifier.exe. That
            // program is absent, so the load fails and restores M:.
            Assert.Equal("Missing RegistryModifier.exe. Cannot update registry settings.", loader.ErrorMessage);
            Assert.Equal(@"\\srv\main", MappedDrives.GetMappedPath("M:"));
        }

        [Fact]
        public void DeleteRemovesEnvironmentFromListAndFile()
        {
            VMChangeEnvironment vm = NewPicker();
            Select(vm, "Delete Me");

            ((ICommand)vm.CmdDeleteConfirmed).Execute(null);
            // The file is checked only after OnClose.
            vm.OnClose();

            Assert.DoesNotContain(vm.AvailableEnvironments, env => env.DaldeRioEnvironment.Name == "Delete Me");
            // Deleting the selected entry leaves nothing selected.
            Assert.Null(vm.SelectedEnvironment);
            Assert.DoesNotContain("Delete Me", SavedNames());
            Assert.Contains("Other", SavedNames());
        }

        [Fact]
        public void SavesCurrentSetupWithTheCheckedDrives()
        {
            VMCurrentEnvironment vm = new VMCurrentEnvironment();
            vm.Load();
            // These come from the fixture's M: and N: mappings. They are sorted because the order
            // is not fixed.
            Assert.Equal(new[] { "M:", "N:" }, vm.MappedDrives.Select(drive => drive.DriveLetter).OrderBy(letter => letter));
            Assert.True(vm.DbwCustIsSeparate && vm.DbwMatIsSeparate);

            ICommand save = vm.CmdSave;
            Assert.False(save.CanExecute(null));
            vm.Name = " current ";
            // " current " is refused because, once trimmed and compared regardless of case, it
            // clashes with the existing "Current".
            Assert.False(save.CanExecute(null));
            vm.Name = "Saved";
            Assert.True(save.CanExecute(null));

            // Only checked drives are saved. Checking N: alone gives one drive in the saved entry.
            vm.MappedDrives.Single(drive => drive.DriveLetter == "N:").IsChecked = true;
            vm.SaveCurrentEnvironment();
            try
            {
                using (JsonDocument json = JsonDocument.Parse(File.ReadAllText(Scratch.JsonFileName)))
                {
                    JsonElement saved = json.RootElement.EnumerateArray().Single(env => env.GetProperty("Name").GetString() == "Saved");
                    // The path and server come from the current environment, parameters path A
                    // with server old-srv.
                    Assert.Equal(Scratch.ParamsA, saved.GetProperty("GlobalParametersPath").GetString());
                    Assert.Equal("old-srv", saved.GetProperty("MainConnection").GetProperty("OdbcServer").GetString());
                    JsonProperty drive = Assert.Single(saved.GetProperty("MappedDrives").EnumerateObject());
                    Assert.Equal("N:", drive.Name);
                    Assert.Equal(@"\\srv\notes", drive.Value.GetString());
                }
            }
            finally
            {
                // The saved setup matches the current one, so it leaves the list for the other tests.
                Global.Instance.RemoveEnvironment("Saved");
                // The file is rewritten so that SavedNames in other tests no longer sees "Saved".
                Global.Instance.RewriteJsonFile();
            }
        }
    }
}
