/*
 * Drives the settings window's view model without a window: TestView records the messages shown
 * and whether it was closed. The test checks that the view model starts from the settings file and
 * edits only its own copy until saved. Saving writes the edits to PluginContext.Config and to the
 * file together, and a failed save is reported.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AtolRestClient.ClientV4.Enums;
using AtolRestClient.Common.Enums;
using Plugin.App.Helpers;
using Plugin.App.UI.Base;
using Plugin.App.UI.Models;
using Plugin.App.UI.ViewModels;
using Xunit;

namespace Plugin.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// ShowDialog always answers true and Show does nothing, so no window appears.
        /// </summary>
        private class TestView : IView
        {
            public List<string> Messages { get; } = new List<string>();
            public bool Closed { get; private set; }
            public void Show() { }
            public bool? ShowDialog() => true;
            public void ShowMessage(string body, string title) => Messages.Add(body);
            public void Close() => Closed = true;
        }

        [Fact]
        public void SettingsWindowEditsDisablesAndSavesTheSettings()
        {
            using (var harness = new Harness(config => config.Sno = Sno.UsnIncome))
            {
                harness.Start();
                var view = new TestView();
                // Model and view model point at each other. The view model is initialized before
                // the model gets it, and the PropertyChanged counter is hooked up afterwards so
                // setup is not counted.
                var model = new AtolConfigEditorModel { View = view };
                var viewModel = new AtolConfigEditorViewModel { Model = model };
                viewModel.InitializeViewModel();
                model.ViewModel = viewModel;
                var refreshed = 0;
                viewModel.PropertyChanged += (sender, args) => refreshed++;

                // The initial values come from the file: the Sno set through configure, no agent
                // type, and only the card payment type selected.
                Assert.Equal(Sno.UsnIncome, viewModel.SnoSelectedValue);
                Assert.Null(viewModel.AgentTypeSelectedValue.AgentType);
                Assert.Equal(new[] { true, false }, viewModel.PaymentTypes.Select(p => p.IsSelected));

                // Disable changes only the edited copy. The running settings stay enabled until a
                // save, and one change notification is raised.
                viewModel.DisableCommand.Execute(null);
                Assert.False(viewModel.Config.IsEnabled);
                Assert.True(PluginContext.Config.IsEnabled);
                Assert.Equal(1, refreshed);

                viewModel.Config.Login = "new-login";
                viewModel.PaymentTypes[1].IsSelected = true;
                viewModel.SnoSelectedValue = Sno.Patent;
                viewModel.AgentTypeSelectedValue = viewModel.ListAgentTypeModels.Single(m => m.AgentTypeWrapper.AgentType == AgentType.Attorney).AgentTypeWrapper;
                // Saving shows one message and closes the view. The same values then appear in
                // memory and in the reloaded file, with payment types in list order.
                viewModel.SaveCommand.Execute(null);

                Assert.Equal(new[] { "Конфигурация сохранена" }, view.Messages);
                Assert.True(view.Closed);
                foreach (var config in new[] { PluginContext.Config, ConfigLoader.ConfigLoad() })
                {
                    Assert.False(config.IsEnabled);
                    Assert.Equal("new-login", config.Login);
                    Assert.Equal(Sno.Patent, config.Sno);
                    Assert.Equal(AgentType.Attorney, config.AgentType);
                    Assert.Equal(new[] { harness.Card.Name, harness.Cash.Name }, config.ActivePaymentTypes);
                }

                // The saved settings are disabled, so a closed order sends nothing.
                harness.Front.CloseOrder(harness.NewOrder());
                Assert.Empty(harness.Atol.Received);

                // A directory at the settings path makes the save fail and show the error message;
                // finally removes it so that later tests can write the file again.
                var path = ConfigPathHelper.GetPath();
                File.Delete(path);
                Directory.CreateDirectory(path);
                try
                {
                    viewModel.SaveCommand.Execute(null);
                    Assert.Equal("Ошибка при попытке сохранить конфигурацию", view.Messages.Last());
                }
                finally
                {
                    Directory.Delete(path);
                }
            }
        }
    }
}
