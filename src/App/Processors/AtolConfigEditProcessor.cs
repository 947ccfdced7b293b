/*
 * Adds a settings button to iikoFront's plug-ins menu, which opens the ATOL config editor window
 * when pressed. Disposing the processor removes the button.
 */
using System;
using System.Threading;
using Plugin.App.UI.Models;
using Plugin.App.UI.ViewModels;
using Plugin.App.UI.Views;
using Resto.Front.Api.UI;

namespace Plugin.App.Processors
{
    public class AtolConfigEditProcessor : IDisposable
    {
        private readonly IDisposable subscription;

        internal AtolConfigEditProcessor()
        {
            subscription = PluginContext.Integration.AddButtonToPluginsMenu("Настройки Атол", ShowConfigEditor);
        }

        private void ShowConfigEditor(IViewManager viewManager)
        {
            // The window runs on a new thread set to STA, as Windows UI windows need. Join blocks
            // the button handler until the dialog closes.
            var thread = new Thread(() =>
            {
                try
                {
                    var model = new AtolConfigEditorModel();
                    var viewModel = new AtolConfigEditorViewModel { Model = model };
                    viewModel.InitializeViewModel();
                    var view = new AtolConfigEditorView(viewManager) { DataContext = viewModel };
                    // Model and view model point at each other. View is set before ShowDialog
                    // because BaseModel's SendMessage and Close call through it.
                    model.ViewModel = viewModel;
                    model.View = view;
                    view.ShowDialog();
                }
                catch (Exception ex)
                {
                    PluginContext.Logger.Error(ex, ex.Message);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
        }

        public void Dispose()
        {
            subscription.Dispose();
        }
    }
}
