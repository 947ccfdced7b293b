/*
 * View contract for windows opened modelessly or as dialogs; ViewMode names these two modes.
 */
namespace Plugin.App.UI.Base
{
    public interface IView
    {
        void Show();
        bool? ShowDialog();
        void ShowMessage(string body, string title);
        void Close();
    }

    enum ViewMode
    {
        Show,
        ShowDialog
    }
}
