/*
 * Checks the main view model: the blocker switch notifies once per real change, each command
 * raises only its own event, and the window's XAML binds only to members that exist.
 */
namespace AdEnoughTray.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using ViewModels;
    using Xunit;

    // CI runs as root, so the view model is made for an admin user
    public class MainViewModelTests
    {
        [Fact]
        public void AdminSwitchesBlockerOffAndOnWithOneChangeEach()
        {
            var viewModel = new MainViewModel();
            var changed = new List<string>();
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);

            Assert.True(viewModel.IsAdBlockerActivated);
            viewModel.IsAdBlockerActivated = false;
            Assert.False(viewModel.IsAdBlockerActivated);
            Assert.Equal(new[] { "IsAdBlockerActivated" }, changed);

            viewModel.IsAdBlockerActivated = true;
            Assert.True(viewModel.IsAdBlockerActivated);
            Assert.Equal(2, changed.Count);

            // Setting the value it already holds raises nothing, so the count stays at two.
            viewModel.IsAdBlockerActivated = true;
            Assert.Equal(2, changed.Count);
        }

        [Fact]
        public void EachCommandRaisesOnlyItsOwnEvent()
        {
            var viewModel = new MainViewModel();
            int shutDowns = 0, hides = 0;
            viewModel.ShutDownRequested += (sender, e) => shutDowns++;
            viewModel.HideIconRequested += (sender, e) => hides++;

            // Both counters are checked after each command, so a command raising both events would
            // fail.
            viewModel.ShutDownCommand.Execute(null);
            Assert.Equal(1, shutDowns);
            Assert.Equal(0, hides);

            viewModel.HideIconCommand.Execute(null);
            Assert.Equal(1, shutDowns);
            Assert.Equal(1, hides);
        }

        [Fact]
        public void PanelBindsItsControlsToViewModelMembers()
        {
            var xaml = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "MainWindow.xaml"));
            // Collects the path from each attribute whose whole value is a plain {Binding Name};
            // bindings with extra settings such as a mode or converter do not match and are
            // skipped.
            var paths = xaml.Descendants().Attributes()
                .Select(attribute => Regex.Match(attribute.Value, @"^\{Binding (\w+)\}$"))
                .Where(match => match.Success)
                .Select(match => match.Groups[1].Value)
                .ToList();

            // Paths come in XAML document order, so moving a control changes the expected list;
            // each must also name a public property of MainViewModel.
            Assert.Equal(new[] { "IsAdBlockerActivated", "ShutDownCommand", "HideIconCommand" }, paths);
            Assert.All(paths, path => Assert.NotNull(typeof(MainViewModel).GetProperty(path)));
        }
    }
}
